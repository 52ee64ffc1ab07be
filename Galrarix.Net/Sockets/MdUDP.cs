/*
 * Runs a UDP peer on the first free port from 7100 to 7110 that finds other peers by broadcast,
 * delivers messages with acknowledgement and retry, and relays file-transfer notices.
 * StartDataService starts two background threads. One receives datagrams and hands each to
 * DealWithReceiveData asynchronously. The other broadcasts a presence packet to every port in that
 * range every ten seconds. Ordinary messages and file notices are answered with an Answer packet
 * carrying the same ID, and msgList, guarded by receive_msg_lock, is shared by senders waiting for
 * that Answer and by receivers suppressing repeated deliveries of an ID. Close sets IsClosed,
 * which ends both loops and turns every send into a no-op.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace Galrarix.Net.Sockets
{
    /// <summary>
    /// 负责数据的接收和发送
    /// </summary>
    class MdUDP
    {
        /// <summary>
        /// 接收和发送数据处理对象
        /// </summary>
        private UdpClient udp;
        /// <summary>
        /// 本地用户发送的广播消息ID
        /// </summary>
        private Int64 LocalBroadcastID;
        /// <summary>
        /// 服务是否已关闭
        /// </summary>
        public Boolean IsClosed { get; private set; }
        /// <summary>
        /// 本机器UDP网关端口
        /// </summary>
        private Int32 LocalPort { get; set; }
        /// <summary>
        /// 需要进行交互获取回馈的消息列表
        /// </summary>
        private Hashtable msgList = new Hashtable();
        /// <summary>
        /// 接收消息处理的同步锁
        /// </summary>
        private readonly object receive_msg_lock = new object();

        /// <summary>
        /// 在7100至7110之间选择可用端口创建UDP对象
        /// </summary>
        public MdUDP()
        {
            // Tries each port in turn, and the first successful bind breaks out, so LocalPort
            // holds the bound port; a port already in use makes Bind throw, and that socket is
            // closed before the next port is tried.
            for (Int32 p = 7100; p <= 7110; p++)
            {
                try
                {
                    udp = new UdpClient();
                    // With address reuse off, a second instance on the same host cannot bind a
                    // port already taken and moves on to the next one, so each instance gets its
                    // own port.
                    udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);// Mono 默认复用端口，须独占
                    udp.Client.Bind(new IPEndPoint(IPAddress.Any, LocalPort = p));
                }
                catch
                {
                    udp.Close();
                    continue;
                }
                break;
            }
            Int32 mint = Int32.MinValue;
            Int32 reList = 0x18000000;
            // The control code is the OR of the sign bit, 0x18000000 and 12, which gives
            // 0x9800000C. It is passed one input byte, Convert.ToByte(false), which is 0.
            Int32 setIpAddress = mint | reList | 12;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)// 只有 Windows 有此控制码
            udp.Client.IOControl(setIpAddress,
                    new Byte[] { Convert.ToByte(false) }, null);
        }

        /// <summary>
        /// 关闭服务
        /// </summary>
        public virtual void Close()
        {
            if (udp != null)
            {
                // Any exception from closing is ignored, so IsClosed is still set below.
                try
                {
                    udp.Close();
                }
                catch
                {
                }
            }
            // Once this is true, the receive and broadcast loops stop after their current step,
            // and both SendNoBack byte overloads send nothing.
            IsClosed = true;
        }

        /// <summary>
        /// 接受数据，放入接收队列中
        /// </summary>
        public virtual void StartDataService()
        {
            Thread thdDataService = new Thread(new ThreadStart(this.StartReceiveDataServiceThread));
            // Background threads do not keep the process alive at exit, so these loops never block
            // shutdown.
            thdDataService.IsBackground = true;
            thdDataService.Start();

            Thread thdBroadcast = new Thread(new ThreadStart(StartBroadcastMessageServiceThread));
            thdBroadcast.IsBackground = true;
            thdBroadcast.Start();
        }
        /// <summary>
        /// 开始数据接收处理方法，不断从接收队列中取数据
        /// </summary>
        private void StartReceiveDataServiceThread()
        {
            ReceiveDataHandler handler = new ReceiveDataHandler(this.DealWithReceiveData);
            IPEndPoint remoteEP=null;
            while (!IsClosed)
            {
                try
                {
                    // Receive blocks until a datagram arrives and fills remoteEP with the sender's
                    // address.
                    byte[] datas = udp.Receive(ref remoteEP);
                    // Handling runs on a thread-pool thread through BeginInvoke, so a slow handler
                    // does not delay the next Receive. Handlers can therefore run at the same
                    // time, which is why every msgList update takes receive_msg_lock.
                    handler.BeginInvoke(datas, remoteEP, null, null);
                }
                catch
                {
                    // Errors are ignored, including the one thrown once the socket is closed. The
                    // short pause stops a failing socket from spinning the loop, and the while
                    // test then sees IsClosed.
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// 接收到数据后的选择参数，根据消息类型来进行相应的处理
        /// </summary>
        /// <param name="datas"></param>
        protected virtual void DealWithReceiveData(byte[] datas, IPEndPoint remoteEP)
        {
            MsgPacket packet = MsgPacket.ToPacket(datas);
            // A datagram that ToPacket turns into null is dropped without any reply.
            if (packet == null)
            {
                return;
            }
            switch (packet.Type)
            {
                case MsgType.Broadcast:
                    this.DealWithBroadcast(packet, remoteEP);
                    break;
                case MsgType.BroadcastMe:
                    this.DealWithBroadcast(packet, remoteEP, false);
                    break;
                case MsgType.BroadcastOffline:
                    this.DealWithBroadcastOffline(packet, remoteEP);
                    break;
                case MsgType.SendFileNotice:
                    this.DealWidthFileSendNotice(packet, remoteEP);
                    break;
                case MsgType.SendFileCancelled:
                    this.DealWidthFileTransCacelled(packet, remoteEP);
                    break;
                // An Answer only flips an entry that is already present, such as the false entry
                // SendMessage waits on. An Answer whose ID is not in msgList is ignored, so a
                // stray Answer never creates an entry.
                case MsgType.Answer:
                    lock (this.receive_msg_lock)
                    {
                        if (this.msgList.ContainsKey(packet.ID))
                        {
                            this.msgList[packet.ID] = true;
                        }
                    }
                    break;
                // Any other type is handled as a message that needs an acknowledgement.
                default :
                    this.ReceiveMessage(packet, remoteEP);
                    break;
            }
        }

        #region 广播
        /// <summary>
        /// 开始广播服务线程
        /// </summary>
        private void StartBroadcastMessageServiceThread()
        {
            #region 广播
            MsgPacket smpacket = new MsgPacket();
            smpacket.Type = MsgType.Broadcast;
            smpacket.SendID = MsgConfig.MyID;
            // The packet is built once, so every repetition sends the same bytes and the same ID.
            // Storing that ID lets DealWithBroadcast recognise this peer's own broadcast when it
            // comes back from the network.
            this.LocalBroadcastID = smpacket.ID;
            Byte[] datas = smpacket.ToBytes();
            while (!IsClosed)
            {
                // Sends to all 11 ports because a peer may be bound to any of them. With 20 ms
                // between sends, one round takes about 220 ms, followed by a 10 s wait.
                for (Int32 p = 7100; p <= 7110; p++)
                {
                    SendNoBack(datas, MsgConfig.BroadcastAddress, p);
                    Thread.Sleep(20);
                }
                // Checking again here avoids sleeping the full 10 s after Close.
                if (IsClosed)
                {
                    break;
                }
                Thread.Sleep(10000);
            }
            #endregion
        }

       /// <summary>
        /// 广播下线消息
        /// </summary>
        public void BroadcaseOfflineMessage()
        {
            MsgPacket smpacket = new MsgPacket();
            smpacket.Type = MsgType.BroadcastOffline;
            smpacket.SendID = MsgConfig.MyID;
            Byte[] datas = smpacket.ToBytes();
            // Runs synchronously on the caller's thread for about 220 ms. It must be called before
            // Close, because SendNoBack sends nothing once IsClosed is set.
            for (Int32 p = 7100; p <= 7110; p++)
            {
                SendNoBack(datas, MsgConfig.BroadcastAddress, p);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// 处理接收到的广播数据
        /// </summary>
        /// <param name="simplePacket"></param>
        /// <param name="remoteEP"></param>
        /// <param name="NeedCallback"></param>
        private void DealWithBroadcast(MsgPacket simplePacket, IPEndPoint remoteEP, Boolean NeedCallback = true)
        {
            // For a Broadcast whose ID equals LocalBroadcastID, the packet is this peer's own
            // broadcast heard back, and the endpoint it came from is recorded as the local
            // endpoint.
            if (NeedCallback && simplePacket.ID == this.LocalBroadcastID)// 对方的回执(BroadcastMe)带的也是本地广播ID
            {
                //本地广播数据包
                MsgConfig.LocalIPEndPoint = remoteEP;
            }
            else
            {
                // Any other Broadcast is answered straight to its sender with BroadcastMe and
                // reported as an online user. A BroadcastMe, with NeedCallback false, only raises
                // the online event, so two peers never answer each other's replies in a loop.
                if (NeedCallback) this.SendCallback(simplePacket, remoteEP, MsgType.BroadcastMe);
                MsgEvents.RaiseLanUserOnlineChangedEvent(simplePacket.SendID, remoteEP, true);
            }
        }

        /// <summary>
        /// 处理下线消息
        /// </summary>
        /// <param name="simplePacket"></param>
        /// <param name="remoteEP"></param>
        private void DealWithBroadcastOffline(MsgPacket simplePacket, IPEndPoint remoteEP)
        {
            // A packet carrying this peer's broadcast ID is skipped; any other marks its sender
            // offline.
            if (simplePacket.ID != this.LocalBroadcastID)
            {
                MsgEvents.RaiseLanUserOnlineChangedEvent(simplePacket.SendID, remoteEP, false);
            }
        }
        #endregion

        #region 双向传送

        /// <summary>
        /// 发送回执消息
        /// </summary>
        /// <param name="sourcePacket"></param>
        /// <param name="type"></param>
        public void SendCallback(MsgPacket sourcePacket, IPEndPoint remoteEP, MsgType type = MsgType.Answer)
        {
            // The reply keeps the source packet's ID, which is the key the sender looks up in
            // msgList when the Answer arrives. SendID and ReceID are swapped, and Page is copied.
            MsgPacket packet = new MsgPacket(sourcePacket.ID);
            packet.Type = type;
            packet.SendID = MsgConfig.MyID;
            packet.ReceID = sourcePacket.SendID;
            packet.Page = sourcePacket.Page;
            SendNoBack(packet, remoteEP);
        }

        /// <summary>
        /// 高速发送消息，无需回馈
        /// </summary>
        /// <param name="packet">需要发送的数据包</param>
        public void SendNoBack(MsgPacket packet, IPEndPoint endPoint)
        {
            SendNoBack(packet.ToBytes(), endPoint);
        }

        /// <summary>
        /// 高速发送数据
        /// </summary>
        /// <param name="datas">需要发送的数据</param>
        public void SendNoBack(Byte[] datas, IPEndPoint endPoint)
        {
            // Failures are swallowed, so sending is fire-and-forget, and any retrying is left to
            // SendMessage.
            try
            {
                if (!IsClosed)
                {
                    udp.Send(datas, datas.Length, endPoint);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 高速发送数据
        /// </summary>
        /// <param name="datas">需要发送的数据</param>
        public void SendNoBack(Byte[] datas, string ipAddress, Int32 port)
        {
            try
            {
                if (!IsClosed)
                {
                    udp.Send(datas, datas.Length, ipAddress, port);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 发送消息，带检查的服务
        /// </summary>
        /// <param name="packet">需要发送的消息</param>
        /// <param name="targetEp">消息的目标IP地址</param>
        /// <returns>消息发送回馈的状态</returns>
        public String SendMessage(MsgPacket packet, IPEndPoint targetEp)
        {
            lock (this.receive_msg_lock)
            {
                // The ID is registered as unacknowledged before the first send, so an Answer that
                // arrives during any wait is recorded.
                msgList[packet.ID] = false;
            }

            Byte[] datas = packet.ToBytes();
            // Makes up to 5 attempts with a 200 ms wait after each. It returns "[1]" at the first
            // check that finds the entry true and removes it. After about 1 s without an Answer it
            // returns "[0]" and leaves the entry in msgList.
            for (Int32 i = 1; i <= 5; i++)
            {
                SendNoBack(datas, targetEp);
                Thread.Sleep(200);
                if ((Boolean)msgList[packet.ID])
                {
                    lock (this.receive_msg_lock)
                    {
                        msgList.Remove(packet.ID);
                    }
                    return "[1]";
                }
            }
            return "[0]";
        }

        /// <summary>
        /// 接受到消息后的处理
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="remoteEp"></param>
        private void ReceiveMessage(MsgPacket packet, IPEndPoint remoteEp)
        {
            // Every copy is answered, including resends caused by a lost Answer. The event is
            // raised only the first time an ID is seen, and the ID then stays in msgList to block
            // later copies.
            SendCallback(packet, remoteEp);
            lock (this.receive_msg_lock)
            {
                if (!msgList.ContainsKey(packet.ID))
                {
                    msgList[packet.ID] = true;
                    MsgEvents.RaiseReceiveMessageEvent(packet);
                }      
            }
        }

        #endregion

        #region 文件传输处理
        /// <summary>
        /// 处理文件发送通知
        /// </summary>
        /// <param name="sourcePacket"></param>
        /// <param name="remoteEP"></param>
        private void DealWidthFileSendNotice(MsgPacket sourcePacket, IPEndPoint remoteEP)
        {
            this.SendCallback(sourcePacket, remoteEP);
            // 回执丢失时对方重发同一通知：与 ReceiveMessage 一样只处理一次
            lock (this.receive_msg_lock)
            {
                if (msgList.ContainsKey(sourcePacket.ID)) return;
                msgList[sourcePacket.ID] = true;
            }
            // The queue entry is stored under the notice's ID, with the announced file length,
            // before the event is raised, so it already exists when handlers run.
            FileRecvUDP queueItem = new FileRecvUDP(sourcePacket.ID, sourcePacket.SendID, remoteEP);
            queueItem.IsLan = true;
            queueItem.TotalLength = sourcePacket.GetFileLength();
            FileUDP.Queue[sourcePacket.ID] = queueItem;

            MsgEvents.RaiseReceiveMessageEvent(sourcePacket);
        }

        /// <summary>
        /// 收到文件发送取消通知
        /// </summary>
        /// <param name="sourcePacket"></param>
        /// <param name="remoteEP"></param>
        private void DealWidthFileTransCacelled(MsgPacket sourcePacket, IPEndPoint remoteEP)
        {
            // Acknowledged even when nothing is queued under the ID.
            this.SendCallback(sourcePacket, remoteEP);
            Object queueItem = FileUDP.Queue[sourcePacket.ID];
            // For a queued FileUDP, a registered progress handler is told with -1 and no data;
            // without a handler, the cancellation is raised as an ordinary received message.
            if (queueItem is FileUDP)
            {
                FileUDP fileunit = queueItem as FileUDP;
                if (fileunit.FileProgressEventProperty != null)
                {
                    fileunit.RaiseFileProgressEvent(-1, null);
                }
                else
                {
                    MsgEvents.RaiseReceiveMessageEvent(sourcePacket);
                }
            }
        }

       
        #endregion
    }
}
