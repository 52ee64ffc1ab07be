/*
 * Receiving side of a UDP file transfer. The base class's listen thread dispatches datagrams by
 * type: hole-punch requests are answered, a punch response stops the punching loop, and file data
 * is acknowledged page by page and written into a preallocated file at that page's offset.
 * PageArray marks pages already written so repeats are ignored. The transfer completes when the
 * counted bytes reach TotalLength. FilePath and TotalLength need to be set before data arrives.
 */
using System;
using System.IO;

namespace Galrarix.Net.Sockets
{
    /// <summary>
    /// 收方管理类
    /// </summary>
    class FileRecvUDP : FileUDP
    {
        /// <summary>
        /// Created on the first data packet and closed in Close.
        /// </summary>
        FileStream fileStream;

        /// <summary>
        /// writefile_lock serializes page writes and byte counting across concurrent handler calls.
        /// createfile_lock guards the one-time file creation.
        /// </summary>
        private readonly object writefile_lock = new object();
        private readonly object createfile_lock = new object();

        /// <summary>
        /// UDP内容创建文件
        /// </summary>
        private bool IsFileNeedCreated = true;

        public FileRecvUDP(long msgId, int targetUserId, System.Net.IPEndPoint targetEp) : base(msgId, targetUserId, targetEp)
        {
        }

        /// <summary>
        /// 接收数据进行处理
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="datas"></param>
        /// <param name="remoteEP"></param>
        protected override void DealWithReceiveData(MsgPacket packet, byte[] datas, System.Net.IPEndPoint remoteEP)
        {
            switch (packet.Type)
            {
                case MsgType.MakeAHoleRequest:
                    MakeAHoleCallback(remoteEP);
                    break;
                case MsgType.MakeAHoleResponse:
                    MakeAHoleSuccess();
                    break;
                case MsgType.FileData:
                    DealWithReceiveDataAsync(packet, datas, remoteEP);
                    break;
            }
        }
        void MakeAHoleSuccess()
        {
            IsMakeAHoleSuccess = true;
        }

        /// <summary>
        /// The base close runs first, which sets IsClosed and removes the transfer from the queue.
        /// Then the file is flushed and closed, and errors while closing are ignored.
        /// </summary>
        public override void Close()
        {
            base.Close();
            try
            {
                fileStream?.Flush();
                fileStream?.Close();
            }
            catch (Exception) { }
        }

        #region 文件传输、重试机制

        /// <summary>
        /// Packets belonging to another transfer ID are dropped.
        /// </summary>
        private void DealWithReceiveDataAsync(MsgPacket simplePacket, byte[] datas, System.Net.IPEndPoint remoteEP)
        {
            // 判断是否同一批文件信息
            if (simplePacket.ID != MsgID) return;

            // 接收方(本端)每收到一个包，就往发方(对方）返回一个验证包,以便对方发送下个包
            MsgPacket reqPacket = new MsgPacket(simplePacket.ID)
            {
                Type = MsgType.FileCallback,
                SendID = MsgConfig.MyID,
                ReceID = simplePacket.SendID,
                Page = simplePacket.Page
            };
            // The acknowledgment is sent even for duplicate pages, so a sender whose earlier
            // callback was lost can still move on.
            SendNoBack(reqPacket.ToBytes(), remoteEP);

            // 只创建一次文件
            try
            {
                // The flag gives a cheap check. The null test inside the lock stops two handler
                // threads from both creating the file.
                if (IsFileNeedCreated)
                {
                    lock (createfile_lock)
                    {
                        // 还需要判断一次，防止多线程一起发生
                        if (fileStream == null)
                        {
                            // The progress thread starts together with the file. SetLength below
                            // preallocates the full size so pages can be written at any offset in
                            // any order. For example, TotalLength 3000 gives ceil(3000 / 1350) = 3
                            // pages.
                            BeginFileTransProgress();
                            fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, FILE_BUFFER_LENGTH);
                            fileStream.SetLength(TotalLength);

                            // 初始化页数验条
                            PageArray = new byte[(int)Math.Ceiling(TotalLength / (double)BLOCK_LENGTH)];
                        }
                    }
                    IsFileNeedCreated = false;
                }
            }
            catch (Exception) // 判断文件路径是否存在
            {
                // A creation failure, such as a bad path, closes the transfer and reports the
                // error, which also detaches the progress handler.
                Close();
                RaiseFileProgressEvent(0, "创建文件失败！");
                return;
            }

            // 传送文件
            try
            {
                WriteFileBuffer(simplePacket, datas, remoteEP);
            }
            catch (Exception)
            {
                Close();
                RaiseFileProgressEvent(0, "IO错误，接收被中断！");
            }
        }

        /// <summary>
        /// 将Buffer写入文件中
        /// </summary>
        /// <param name="simplePacket"></param>
        /// <param name="datas"></param>
        /// <param name="remoteEP"></param>
        void WriteFileBuffer(MsgPacket simplePacket, byte[] datas, System.Net.IPEndPoint remoteEP)
        {
            // Pages are numbered from 1. For example, page 3 is index 2 and is written at 2 × 1350
            // = 2700.
            long index = simplePacket.Page - 1;// 当前页码
            if (index < 0 || index >= PageArray.Length) return;

            lock (writefile_lock)
            {
                if (IsClosed) return;
                // A page already marked is a duplicate and is neither written nor counted again.
                if (PageArray[index] == 1) return;
                PageArray[index] = 1;

                // The written length is the datagram length minus 24, copied starting at byte 19
                // of the datagram.
                int receLength = datas.Length - 20 - 4;

                fileStream.Position = index * BLOCK_LENGTH;
                fileStream.Write(datas, 19, receLength);

                // 最后一块在文件关闭后才计入，进度线程不会在文件写完之前报告完成
                if (TransLength + receLength < TotalLength)
                {
                    TransLength += receLength;
                }
                else
                {
                    // Whichever page brings the count to TotalLength ends the transfer, whatever
                    // order the pages arrived in. IsCompleted also stops the progress thread.
                    IsCompleted = true;

                    // 完成之后给发方(对方）返回一个验证包,如果没有收到发方返回，收方一直发送，直到对方收到！
                    MsgPacket completedPacket = new MsgPacket(MsgID)
                    {
                        Channel = ChannelType.CSharp_ClientSrc,
                        Type = MsgType.FileCompleted,
                        SendID = MsgConfig.MyID,
                        ReceID = TargetUserID
                    };
                    if (IsLan)
                    {
                        // 局域网发送3次收到验证包，UDP本身不稳定，多发几回
                        for (int i = 1; i <= 3; i++)
                        {
                            SendNoBack(completedPacket.ToBytes(), remoteEP);
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        // On the server route, completion is sent through
                        // CometUtility.InvokeWaitMessage instead.
                        CometUtility.InvokeWaitMessage(completedPacket, 5);
                    }
                    Close();
                    // Setting TransLength to TotalLength before the final event makes
                    // RaiseFileProgressEvent detach the handler after reporting completion.
                    TransLength = TotalLength;
                    RaiseFileProgressEvent(0, null);// 通知接收完成（进度线程可能已先退出）
                }
            }
        }

        #endregion
    }
}
