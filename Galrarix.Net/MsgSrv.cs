/*
 * Runs the messaging client: a LAN UDP service (MdUDP), a background long-poll loop against the
 * server for positive user IDs, and the entry points for sending text and files and for cancelling
 * transfers. Outgoing messages use a direct LAN endpoint from LanUserQueue when one exists and
 * otherwise go through CometUtility to the server. File transfers are set up here and registered
 * in FileUDP.Queue by message ID, which MsgEvents consults when responses and cancels arrive.
 * StartMessageService has to run before sending or closing, because msgServer is created there.
 */
using Galrarix.Net.Sockets;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Galrarix.Net
{
    public static class MsgSrv
    {
        /// <summary>
        /// Reply strings returned by CometUtility calls. Only exact equality with these counts as
        /// success or as a request to log in again.
        /// </summary>
        public const string R_OK = "[1]";
        public const string R_ERROR = "[0]";
        public const string R_NeedLogin = "[-1]";

        static MdUDP msgServer = null;    // 局域网消息服务
        public delegate void NetMessageCompletedHandler(string text);

        #region 开启、关闭消息服务器


        /// <summary>
        /// 开启消息服务器
        /// </summary>
        public static void StartMessageService()
        {
            // With no ID set, a negative ID is derived from the current time's hash. A negative ID
            // keeps the client LAN-only, since the long link below starts only for positive IDs.
            if (MsgConfig.MyID == 0)
            {
                MsgConfig.MyID = -Math.Abs(DateTime.Now.GetHashCode());
            }

            // 开启局域网发送/接收文件
            msgServer = new MdUDP();
            msgServer.StartDataService();

            // 开启长连接服务器
            if (MsgConfig.MyID > 0)
            {
                new Thread(StartNetworkMessageServiceInternal) { IsBackground = true }.Start();
            }
        }
        /// <summary>
        /// 开启网络消息服务器的长连接
        /// </summary>
        public static void StartNetworkMessageServiceInternal()
        {
            // Results from the long link go to the string overload of InvokeJsReceiveMessage,
            // which splits them on ';'.
            var NetMessageCompletedHandlerInstance = new NetMessageCompletedHandler(MsgEvents.InvokeJsReceiveMessage);

            MsgPacket msg = new MsgPacket()
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = MsgType.ClientLongLink,
                SendID = MsgConfig.MyID,
                Content = Encoding.UTF8.GetBytes("1")
            };

            // 每次最多等待五分钟，往服务器取消息
            NetworkServiceIsClosed = false;
            // 1000 × 60 × 5 = 300,000 ms per long-poll call.
            int millisecondsTimeout = 1000 * 60 * 5;

            while (!NetworkServiceIsClosed)
            {
                // Each round blocks for up to the timeout. NetworkServiceIsClosed is only checked
                // between rounds, so closing takes effect after the current call returns.
                string result = CometUtility.InvokeLongLink(msg, millisecondsTimeout);
                // A login-required reply ends the loop for good. StopLogin is raised on a separate
                // task so subscribers do not hold this thread.
                if (result == R_NeedLogin) // 需要重新登录
                {
                    Task.Factory.StartNew(() =>
                    {
                        MsgEvents.RaiseReceiveMessageEvent(new MsgPacket(MsgType.StopLogin));
                    });
                    return;
                }

                if (!string.IsNullOrEmpty(result))
                {
                    // Handling runs asynchronously so message processing does not delay the next
                    // poll.
                    NetMessageCompletedHandlerInstance.BeginInvoke(result, null, null);

                    // 为防止意外，停歇0.5秒继续往服务器拿信息
                    Thread.Sleep(500);
                }
                else
                {
                    // An empty result waits 5 seconds before the next poll, instead of 0.5
                    // seconds.
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Starts true, is set to false when the loop starts, and is set back to true by
        /// CloseNetworkMessageService to stop the loop.
        /// </summary>
        private static bool NetworkServiceIsClosed = true;

        /// <summary>
        /// 关闭消息服务器
        /// </summary>
        public static void CloseMessageService(Action success = null)
        {
            try
            {
                // Both steps share one try block, so an exception from the LAN close also skips
                // the network close, and the exception is ignored.
                CloseLanMessageServer(success);
                CloseNetworkMessageService(success);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// 关闭内网消息服务器
        /// </summary>
        public static void CloseLanMessageServer(Action success = null)
        {
            // 关闭正在传送的文件线程
            var fileMsgIds = new long[FileUDP.Queue.Count];
            // The keys are copied first because cancelling a transfer can close it and remove it
            // from the Hashtable, which would break a live enumeration.
            FileUDP.Queue.Keys.CopyTo(fileMsgIds, 0);

            foreach (var msgId in fileMsgIds)
            {
                CancelFileTrans(msgId, true);
            }

            // Peers are told before the socket closes, since the broadcast needs it open.
            msgServer.BroadcaseOfflineMessage();// 局域网下线前，发送下线通知

            msgServer.Close();
        }
        /// <summary>
        /// 关闭网络消息服务器
        /// </summary>
        public static void CloseNetworkMessageService(Action success = null)
        {
            // Set first so the long-poll loop stops after its current call.
            NetworkServiceIsClosed = true;

            // 下线
            if (MsgConfig.MyID > 0)
            {
                // Only positive IDs announce going offline. The callback runs asynchronously, and
                // only when the server answers R_OK within 5 seconds.
                var result = CometUtility.InvokeSendMessage(new MsgPacket()
                {
                    Channel = ChannelType.CSharp_ClientSrc,
                    Type = MsgType.ClientOffline,
                    SendID = MsgConfig.MyID,
                    Content = Encoding.UTF8.GetBytes("1")
                }, 5000);

                if (success != null && result == R_OK)
                {
                    success.BeginInvoke(null, null);
                }
            }
        }

        #endregion

        #region 发送消息

        /// <summary>
        /// 是否正在传送文件中
        /// </summary>
        public static bool IsFileTransmission => (FileUDP.Queue.Count > 0);

        /// <summary>
        /// 发送数据包
        /// </summary>
        /// <param name="msgType">数据类型</param>
        /// <param name="extra">其他参数</param>
        public static void SendToServer(MsgType msgType, string extra, Action success = null)
        {
            // A failed send throws instead of returning a status. On success the callback runs
            // asynchronously.
            MsgPacket msg = new MsgPacket(0L)
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = msgType,
                SendID = MsgConfig.MyID
            };
            // A null or empty extra leaves Content unset.
            if (!string.IsNullOrEmpty(extra))
            {
                msg.Content = System.Text.Encoding.UTF8.GetBytes(extra);
            }

            var result = CometUtility.InvokeSendMessage(msg);
            if (result == R_OK)
            {
                if (success != null)
                {
                    success.BeginInvoke(null, null);
                }
                return;
            }
            throw new Exception("连接Contoso服务器失败！");
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="type">消息类型</param>
        /// <param name="receId">接收方Id</param>
        /// <param name="extra">额外参数，输入null</param>
        /// <param name="completed">完成回调</param>
        /// <returns></returns>
        public static long SendMessage(MsgType type, int receId, string extra = null, NetMessageCompletedHandler completed = null)
        {
            MsgPacket packet = new MsgPacket
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = type,
                SendID = MsgConfig.MyID,
                ReceID = receId
            };
            if (!string.IsNullOrEmpty(extra)) packet.Content = Encoding.UTF8.GetBytes(extra);

            // The packet ID is returned at once while sending happens on a task. The caller learns
            // the outcome only through completed, which is not called if the send throws.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // 先看看对方在不在局域网内，在局域网就用局域网信息。
                    var remoteEP = LanUserQueue.Get(receId);
                    string result;
                    // Receivers found in LanUserQueue get the packet directly over UDP. Others go
                    // through the server with a 5-second timeout.
                    if (remoteEP == null)
                    {
                        result = CometUtility.InvokeSendMessage(packet, 5000);
                    }
                    else
                    {
                        result = msgServer.SendMessage(packet, remoteEP);
                    }

                    if (completed != null)
                    {
                        completed.BeginInvoke(result, null, null);
                    }
                }
                catch (Exception) { }
            });

            return packet.ID;
        }
        /// <summary>
        /// 发送文本
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="receId">接收方Id</param>
        /// <param name="completed">完成回调</param>
        /// <returns>返回当前消息Id</returns>
        public static long SendText(string content, int receId, NetMessageCompletedHandler completed = null)
        {
            return SendMessage(MsgType.Text, receId, content, completed);
        }

        /// <summary>
        /// 发送小图片或小附件完成的通知(50K以下用此方式直接发送)
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="receId">接收方Id</param>
        /// <param name="progressEvent"></param>
        public static void SendSmallFileCompleteNotice(string filePath, string fileAliasKey, int receId, FileProgressEventHandler progressEvent = null)
        {
            // 参数验证
            if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException(); }
            if (!File.Exists(filePath)) { throw new FileNotFoundException(); }

            // A receiver that is not on the LAN gets the file uploaded to the server under
            // fileAliasKey. The SendPictureComplete notice carrying that key is sent from the
            // upload's callback, and failures of that notice are ignored.
            if (LanUserQueue.Get(receId) == null)
            {
                CometUtility.UploadSmallFile(string.Format(CometUtility.SmallPic_Upload_Server, fileAliasKey), filePath, () =>
                {
                    try
                    {
                        CometUtility.InvokeSendMessage(new MsgPacket
                        {
                            Channel = ChannelType.CSharp_ClientSrc,
                            Type = MsgType.SendPictureComplete,
                            SendID = MsgConfig.MyID,
                            ReceID = receId,
                            Content = Encoding.UTF8.GetBytes(fileAliasKey)
                        }, 30000);
                    }
                    catch (Exception) { }
                });
                return;
            }

            // A LAN receiver gets the file through the normal transfer instead, named with the
            // alias plus ".mdtemp".
            SendFileSendNotice(filePath, receId, progressEvent, fileAliasKey + ".mdtemp");
        }
        /// <summary>
        /// 发送文件请求通知
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="receId">接收方Id</param>
        /// <param name="fileAlias">发送到对方电脑上的文件名（对方下载后在此文件名上加 .mdtemp，再取得内部数据）。null表示不重命名。</param>
        public static long SendFileSendNotice(string filePath, int receId, FileProgressEventHandler progressEvent = null, string fileAlias = null)
        {
            // 参数验证
            if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException(); }
            if (!File.Exists(filePath)) { throw new FileNotFoundException(); }

            #region 创建消息

            FileInfo file = new FileInfo(filePath);

            // 根据编码获取字节
            byte[] bytes = Encoding.UTF8.GetBytes(fileAlias ?? Path.GetFileName(filePath));

            //根据文件名、文件大小（8字节）发送请求数据
            MsgPacket msg = new MsgPacket
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = MsgType.SendFileRequest,
                SendID = MsgConfig.MyID,
                ReceID = receId,
                Content = new byte[24 + bytes.Length]//16+8
            };

            //文件大小
            Array.Copy(BitConverter.GetBytes(file.Length), 0, msg.Content, 16, 8);

            // Content layout: bytes 0–15 are not written here, bytes 16–23 hold the file length
            // from BitConverter, and the name starts at byte 24. For example, the name "a.txt"
            // gives 24 + 5 = 29 bytes.
            Array.Copy(bytes, 0, msg.Content, 24, bytes.Length);

            #endregion 创建消息

            // 先看看对方在不在局域网内，在局域网就用局域网信息。
            var remoteEP = LanUserQueue.Get(receId);

            // The sender object is built before the route is chosen. remoteEP is null when the
            // receiver is not on the LAN.
            FileSendUDP sendUdp = new FileSendUDP(msg.ID, receId, remoteEP)
            {
                FilePath = filePath,
                TotalLength = file.Length
            };
            // If the peer acknowledges the direct request (up to five tries), the transfer is
            // registered and starts listening for the peer's callbacks.
            if (remoteEP != null)
            {
                // 局域网传输文件
                if (sendUdp.SendWaitBack(msg, remoteEP))
                {
                    FileUDP.Queue[msg.ID] = sendUdp;
                    sendUdp.IsLan = true;
                    sendUdp.StartRecvDataService();

                    // 大文件传输
                    sendUdp.FileProgressEventProperty = progressEvent;
                    return msg.ID;
                }

                // If either side has an ID of zero or less, the server route is impossible, so a
                // failed LAN attempt ends here. Otherwise the code falls through to the server
                // route.
                if (MsgConfig.MyID <= 0 || receId <= 0)
                {
                    //局域网传输失败
                    sendUdp.Close();
                    throw new Exception("对方已下线，或无法连接，文件发送失败！");
                }
            }

            // 广域网传输文件
            if (sendUdp.TestTargetOnline(msg.ID))
            {
                // Registered before the request goes out, so the SendFileResponse handling in
                // MsgEvents can find it. The probe above had no endpoint, so it went to
                // MsgConfig.ServerIPEndPoint.
                FileUDP.Queue[msg.ID] = sendUdp;
                sendUdp.IsLan = false;

                var result = CometUtility.InvokeSendMessage(msg, 10000);
                if (result == R_OK)
                {
                    sendUdp.FileProgressEventProperty = progressEvent;
                    return msg.ID;
                }
            }


            // Any failed route closes the UDP object, which also removes it from the queue.
            sendUdp.Close();
            throw new Exception("无法连接到Contoso服务器，文件发送失败！");
        }

        /// <summary>
        /// 发送文件开始接收的通知
        /// </summary>
        /// <param name="receId">接收方Id</param>
        /// <param name="filePath">文件本地路径</param>
        /// <param name="progressEvent">进度事件</param>
        public static void SendFileStartReceNotice(long msgid, string filePath, FileProgressEventHandler progressEvent = null)
        {
            // The entry must be the FileRecvUDP created when the SendFileRequest arrived. A
            // missing entry or another type throws.
            if (!(FileUDP.Queue[msgid] is FileRecvUDP recvUdp))
            {
                throw new Exception("文件接收失败！");
            }
            recvUdp.FilePath = filePath;

            MsgPacket msg = new MsgPacket(msgid)
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = MsgType.SendFileResponse,
                SendID = MsgConfig.MyID,
                ReceID = recvUdp.TargetUserID,
            };

            // On the LAN the response goes directly to the peer, and the code waits for its
            // acknowledgment.
            if (recvUdp.IsLan)
            {
                if (recvUdp.SendWaitBack(msg, recvUdp.TargetEP))
                {
                    recvUdp.StartRecvDataService();// 收到回执后再开接收线程，免得两个线程抢同一端口的数据
                    recvUdp.FileProgressEventProperty = progressEvent;
                    return;
                }

                recvUdp.Close();
                throw new Exception("对方已下线，或无法连接，文件接收失败！");
            }

            // On the server route the server is probed first. The response is then sent with 12
            // zero bytes of content, and receiving and hole punching start only after an R_OK
            // reply.
            if (recvUdp.TestTargetOnline(msg.ID))
            {
                msg.Content = new byte[12];
                var result = CometUtility.InvokeSendMessage(msg, 10000);
                if (result == R_OK)
                {
                    recvUdp.StartRecvDataService();
                    recvUdp.BeginMakeAHole();
                    recvUdp.FileProgressEventProperty = progressEvent;
                    return;
                }
            }

            recvUdp.Close();
            throw new Exception("无法连接到Contoso服务器，文件发送失败！");
        }
        /// <summary>
        /// 取消文件的接收或推送
        /// </summary>
        /// <param name="msgid"></param>
        /// <param name="IsInitiator">是否是发起方取消</param>
        public static void CancelFileTrans(long msgid, bool IsInitiator)
        {
            // IDs not in the queue are ignored.
            if (!(FileUDP.Queue[msgid] is FileUDP fileUdp))
            {
                return;
            }

            // 通知本地，取消文件信息.
            fileUdp.RaiseFileProgressEvent(-2, null);

            // The peer is notified on a task, over the LAN or through the server, and send
            // failures are ignored. fileUdp was captured before the local cancel, so TargetUserID
            // is still available even if that cancel closed it.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var message = new MsgPacket(msgid) { Type = MsgType.CancelFile, SendID = MsgConfig.MyID, ReceID = fileUdp.TargetUserID };

                    //局域网传输文件
                    var targetEP = LanUserQueue.Get(fileUdp.TargetUserID);
                    if (targetEP != null)
                    {
                        msgServer.SendMessage(message, targetEP);
                    }
                    else// 广域网传输文件
                    {
                        CometUtility.InvokeSendMessage(message, 10000);
                    }
                }
                catch (Exception) { }
            });
        }
        #endregion
    }
}
