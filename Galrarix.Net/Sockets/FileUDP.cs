/*
 * Shared base for UDP file transfers. Each transfer owns one UdpClient, which sends with or
 * without waiting for a reply and runs a listen thread that hands each datagram to a subclass
 * handler on a thread-pool thread. The class also keeps a hole-punching loop going on the server
 * route and reports progress once per second. Active transfers live in the static Queue, keyed by
 * message ID, and Close removes them. Receives time out after 200 ms until StartRecvDataService
 * runs, which lets SendWaitBack retry. After that the socket blocks, so SendWaitBack has to come
 * before the listen thread starts.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Galrarix.Net.Sockets
{
    /// <summary>
    /// 基础信息类，包含基础字节常量，基础文件信息等。。。
    /// </summary>
    class FileUDP
    {
        internal const int BLOCK_LENGTH = 1350;//一次发送块，另留4个字节用来指定文件写入页数索引。包大小必须小于网络底层描述最大1500，否则底层分片发送，故内容以不要超出1350字节为安！

        protected const int FILE_BUFFER_LENGTH = 1024 * 1024 * 10;//每个文件缓冲区大小，10M
        public FileProgressEventHandler FileProgressEventProperty;

        readonly UdpClient udp;        // 用于接收/发送数据的UDP对象

        /// <summary>
        /// Progress is delivered asynchronously, and nothing happens when no handler is attached.
        /// An error message is stored in LastError and detaches the handler. -1 or -2 close the
        /// transfer and detach it. A report where TransLength equals TotalLength detaches it after
        /// delivery.
        /// </summary>
        public void RaiseFileProgressEvent(int bytePerSecond, string errorMessage)
        {
            if (FileProgressEventProperty != null)
            {
                FileProgressEventProperty.BeginInvoke(MsgID, bytePerSecond, TransLength, TotalLength, errorMessage, null, null);
                if (errorMessage != null)
                {
                    LastError = errorMessage;
                    FileProgressEventProperty = null;
                }
                else
                {
                    if (bytePerSecond == -1 || bytePerSecond == -2)//对方取消：-1， 本身取消：-2.
                    {
                        Close();
                        FileProgressEventProperty = null;
                    }
                    else if (TransLength == TotalLength)
                    {
                        FileProgressEventProperty = null;
                    }
                }
            }
        }

        public string LastError { get; set; }
        public long MsgID { get; set; }
        public bool IsClosed { get; private set; }//标识当前UDP是否已经过期
        public bool IsLan { get; set; }//是否局域网
        public IPEndPoint TargetEP { get; set; }
        public int TargetUserID { get; set; }//获取用户Id
        public string FilePath { get; set; }
        /// <summary>
        /// 是否穿透成功
        /// </summary>
        public bool IsMakeAHoleSuccess { get; set; }
        public byte[] PageArray { get; set; }// 每1350Byte 每一页，发送/接收完成后设为1，0.5秒检查是否全部为1，不为1，不全部完成就继续发送/接收
        public bool IsCompleted { get; set; }
        public long TotalLength { get; set; }
        public long TransLength { get; set; }

        /// <summary>
        /// Hashtable keyed by message ID. A missing key reads as null, which the callers' type
        /// tests treat as "no transfer".
        /// </summary>
        internal static readonly Hashtable Queue = new Hashtable();

        #region 创建 UdpClient 对象
        
        public FileUDP()
        {
            udp = new UdpClient();

            // 200 ms lets SendWaitBack give up waiting for a reply and retry.
            udp.Client.ReceiveTimeout = 200;

            // 如果没有数据接收，不抛出异常
            const uint IOC_IN = 0x80000000;
            const uint IOC_VENDOR = 0x18000000;
            //SIO_UDP_CONNRESET: IOC_IN | IOC_VENDOR | 12
            //Input: Boolean, TRUE to accept, FALSE to discard PORT_UNREACHABLE messages
            uint dwIoControlCode2 = IOC_IN | IOC_VENDOR | 12U;
            // On Windows this control code stops an ICMP port-unreachable from being reported as a
            // connection reset. Without it, the next Receive would throw after a send to a closed
            // port.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)// 只有 Windows 有此控制码
            udp.Client.IOControl((int)dwIoControlCode2, new byte[] { Convert.ToByte(false) }, null);
        }

        public FileUDP(long msgId, int targetUserId, IPEndPoint targetEp)
            : this()
        {
            MsgID = msgId;
            TargetUserID = targetUserId;
            TargetEP = targetEp;
        }

        /// <summary>
        /// Can run more than once. Socket close errors are ignored, and the queue entry is removed
        /// by MsgID.
        /// </summary>
        public virtual void Close()
        {
            IsClosed = true;
            if (udp != null)
            {
                try
                {
                    udp.Close();
                }
                catch { }
            }
            Queue.Remove(MsgID);
        }

        #endregion

        #region 启动接收数据服务

        /// <summary>
        /// 启动监听端口，并添加监听线程处理接收数据
        /// </summary>
        public virtual void StartRecvDataService()
        {
            // A timeout of 0 means none: the listen thread blocks until data arrives or the socket
            // is closed.
            udp.Client.ReceiveTimeout = 0;
            new Thread(StartReceiveDataServiceThread) { IsBackground = true }.Start();  //创建监听线程，用于接收数据
        }
        /// <summary>
        /// 监听UDP线程对象
        /// </summary>
        void StartReceiveDataServiceThread()
        {
            ReceiveDataHandler receiveDataHandler = DealWithReceiveData;// 创建一处异步对象
            IPEndPoint remoteEP = null;//记录接收来源的IP端口
            // Receive errors, including the one raised when Close shuts the socket, are swallowed
            // with a 0.1 s pause. The loop then exits because IsClosed is set.
            while (!IsClosed)
            {
                try
                {
                    // Each datagram is handled on a thread-pool thread, so subclasses see
                    // concurrent calls that may arrive out of order.
                    byte[] datas = udp.Receive(ref remoteEP);

                    // 开启异步线程处理接收数据
                    receiveDataHandler.BeginInvoke(datas, remoteEP, null, null);
                }
                catch
                {
                    Thread.Sleep(100);//为了防止意外阻塞，休息0.1秒
                }
            }
        }
        protected void DealWithReceiveData(byte[] datas, IPEndPoint remoteEP)
        {
            // Datagrams that do not parse as a packet are dropped.
            MsgPacket simplePacket = MsgPacket.ToSimplePacket(datas);
            if (simplePacket != null)
            {
                DealWithReceiveData(simplePacket, datas, remoteEP);
            }
        }
        protected virtual void DealWithReceiveData(MsgPacket packet, byte[] datas, IPEndPoint remoteEP) { }

        #endregion

        #region 网络数据发送、接收方法

        public bool TestTargetOnline(long msgId, IPEndPoint remoteEP = null)
        {
            return SendWaitBack(new MsgPacket(msgId) { Type = MsgType.ClientLongLink, SendID = MsgConfig.MyID }, remoteEP);
        }
        public bool SendWaitBack(MsgPacket packet, IPEndPoint remoteEP = null)
        {
            // A null endpoint means the server at MsgConfig.ServerIPEndPoint.
            return remoteEP == null ? SendWaitBack(packet.ID, packet.ToBytes(), MsgConfig.ServerIPEndPoint) : SendWaitBack(packet.ID, packet.ToBytes(), remoteEP);
        }
        bool SendWaitBack(long sourceMsgID, byte[] datas, IPEndPoint endPoint)
        {
            IPEndPoint iPEndPoint = null;//记录接收来源的IP端口
            // Up to 5 send-then-receive attempts. Each waits up to the receive timeout (200 ms
            // before the listen thread starts), so about 1 second at most. Any reply carrying the
            // same message ID counts, whatever its type or source.
            for (int i = 1; i <= 5; i++)//最多发送5次，收到回复则返回true
            {
                try
                {
                    udp.Send(datas, datas.Length, endPoint);
                    MsgPacket simplepacket = MsgPacket.ToSimplePacket(udp.Receive(ref iPEndPoint));
                    if (simplepacket != null && simplepacket.ID == sourceMsgID)
                    {
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }

        public void SendNoBack(MsgPacket packet, IPEndPoint endPoint)
        {
            SendNoBack(packet.ToBytes(), endPoint);
        }
        /// <summary>
        /// Send errors are ignored. Callers rely on acknowledgments or repeated sends instead.
        /// </summary>
        public void SendNoBack(byte[] datas, IPEndPoint endPoint)
        {
            try
            {
                udp.Send(datas, datas.Length, endPoint);
            }
            catch { }
        }

        /// <summary>
        /// 发送回访数据
        /// </summary>
        public void SendCallback(MsgPacket sourcePacket, IPEndPoint remoteEP, MsgType type = MsgType.Undefined)
        {
            // The reply reuses the source ID so the original sender can match it.
            MsgPacket reqPacket = new MsgPacket(sourcePacket.ID)
            {
                Type = type,
                SendID = MsgConfig.MyID,
                ReceID = sourcePacket.SendID
            };
            SendNoBack(reqPacket.ToBytes(), remoteEP);
        }
        #endregion

        #region UDP穿透
        public void BeginMakeAHole()
        {
            // The flag is reset first so a success from an earlier round does not stop the new
            // loop.
            IsMakeAHoleSuccess = false;
            new Thread(MakeAHoleThread) { IsBackground = true }.Start();
        }

        void MakeAHoleThread()
        {
            //发送穿透打洞数据，
            var datas = new MsgPacket(MsgID)
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = MsgType.MakeAHoleRequest,
                SendID = MsgConfig.MyID,
                ReceID = TargetUserID
            }.ToBytes();


            // Resends every 200 ms until the transfer closes or the peer's MakeAHoleResponse sets
            // IsMakeAHoleSuccess.
            while (!IsClosed && !IsMakeAHoleSuccess)
            {
                SendNoBack(datas, TargetEP);
                Thread.Sleep(200);
            }
        }

        protected void MakeAHoleCallback(IPEndPoint remoteEP)
        {
            // 打洞成功
            MsgPacket reqPacket = new MsgPacket(MsgID)
            {
                Channel = ChannelType.CSharp_ClientSrc,
                Type = MsgType.MakeAHoleResponse,
                SendID = MsgConfig.MyID,
                ReceID = TargetUserID
            };
            // TargetEP is replaced by the address the request actually came from, so later sends
            // follow the punched path.
            SendNoBack(reqPacket, TargetEP = remoteEP);
        }
        #endregion

        #region 文件传输进度事件

        /// <summary>
        /// 启动文件传输进度服务
        /// </summary>
        protected void BeginFileTransProgress()
        {
            new Thread(BeginFileTransProgressThread) { IsBackground = true }.Start();
        }
        void BeginFileTransProgressThread()
        {
            DateTime startFileTime = DateTime.Now;
            // Speed is the average since the start. For example, 2,700,000 bytes after 3 s gives
            // 900,000 bytes/s. Reports stop once IsCompleted or IsClosed is set and are skipped
            // after an error.
            while (!IsCompleted && !IsClosed)
            {
                Thread.Sleep(1000);
                TimeSpan usedTime = DateTime.Now - startFileTime;
                int bytePerSecond = (int)(TransLength / usedTime.TotalSeconds);     //获取速度

                if (LastError == null)// 发生错误后不再进行页数更新
                {
                    RaiseFileProgressEvent(bytePerSecond, null);
                }
            }
        }

        #endregion
    }
}
