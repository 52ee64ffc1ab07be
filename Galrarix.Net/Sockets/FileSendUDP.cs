/*
 * Sends a file over UDP, splitting it into BLOCK_LENGTH pages and resending until every page is
 * acknowledged. A SendFileResponse or the first hole-punch response opens the file and starts a
 * background send pass. FileCallback packets from the receiver mark pages in PageArray and add to
 * TransLength under a lock. Each pass waits until acknowledgements stop arriving. It then narrows
 * the window to the first and last unacknowledged pages and starts a new pass on a fresh thread,
 * until completion or Close ends it.
 */
using System;
using System.IO;
using System.Threading;

namespace Galrarix.Net.Sockets {
  /// <summary>
  /// 发方管理类
  /// </summary>
  class FileSendUDP : FileUDP {
    /// <summary>
    /// Prevents a second send from starting when the start response arrives more than once.
    /// </summary>
    bool IsStartSending = false;
    /// <summary>
    /// The main loop of a pass sends pages in [MinIndex, MaxIndex); the final page is handled by a
    /// separate tail step.
    /// </summary>
    int MinIndex;
    int MaxIndex;

    FileStream fileStream;

    readonly object sendcount_lock = new object();

    public FileSendUDP(long msgId, int targetUserId, System.Net.IPEndPoint targetEp) : base(msgId, targetUserId, targetEp) {
    }

    /// <summary>
    /// 接收数据进行处理
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="datas"></param>
    /// <param name="remoteEP"></param>
    protected override void DealWithReceiveData(MsgPacket packet, byte[] datas, System.Net.IPEndPoint remoteEP) {
      switch (packet.Type) {
        case MsgType.SendFileResponse:
          BeginSendFile(packet, remoteEP);
          break;
        case MsgType.MakeAHoleRequest:
          MakeAHoleCallback(remoteEP);
          break;
        case MsgType.MakeAHoleResponse:
          MakeAHoleSuccess(packet, remoteEP);
          break;
        case MsgType.FileCompleted:
          FileSendCompleted();
          break;
        case MsgType.FileCallback:
          DealWithCallbackData(packet);
          break;
        case MsgType.CancelFile:
          break;
      }
    }

    void MakeAHoleSuccess(MsgPacket packet, System.Net.IPEndPoint remoteEP) {
      if (!IsMakeAHoleSuccess) {
        IsMakeAHoleSuccess = true;
        BeginSendFile(packet, remoteEP);
      }
    }

    void BeginSendFile(MsgPacket packet, System.Net.IPEndPoint remoteEP) {
      // Every start response is acknowledged and updates TargetEP, even while sending is already
      // under way.
      SendCallback(packet, remoteEP);

      TargetEP = remoteEP;

      if (!IsStartSending) {
        IsStartSending = true;

        // 初始化页数验条
        PageArray = new byte[(int)Math.Ceiling(TotalLength / (double)BLOCK_LENGTH)];
        // Example: TotalLength 10000 with BLOCK_LENGTH 4096 gives 3 pages, so the first pass loops
        // over pages 0 and 1 and leaves page 2 to the tail step.
        MinIndex = 0;
        MaxIndex = PageArray.Length - 1;

        fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);

        RunSendFileContent();
        BeginFileTransProgress();
      }
    }
    void RunSendFileContent() {
      new Thread(RunSendFileContentThread) { IsBackground = true }.Start();
    }
    void RunSendFileContentThread() {
      // A pass started after completion or Close does nothing.
      if (IsClosed || IsCompleted) return;

      MsgPacket reqPacket = new MsgPacket(MsgID) {
        Channel = ChannelType.CSharp_ClientSrc,
        Type = MsgType.FileData,
        SendID = MsgConfig.MyID,
        ReceID = TargetUserID,
      };

      // 如果文件大小少于块大小，只发一页就够
      if (PageArray.Length > 1) reqPacket.Content = new byte[BLOCK_LENGTH + 4];

      try {
        // 将文件发送出去
        for (int i = MinIndex; i < MaxIndex; i++) {
          if (IsClosed || IsCompleted) break;
          if (PageArray[i] == 1) {
            // Acknowledged pages are skipped by seeking past them, which keeps the stream position
            // aligned with index i.
            fileStream.Position += BLOCK_LENGTH;
            continue;
          }

          fileStream.Read(reqPacket.Content, 0, BLOCK_LENGTH);
          // Appends the 1-based page number after the data as 4 bytes in BitConverter's platform
          // byte order; acknowledgements carry this number back in Page.
          Array.Copy(BitConverter.GetBytes(i + 1), 0, reqPacket.Content, BLOCK_LENGTH, 4);
          SendNoBack(reqPacket.ToBytes(), TargetEP);
        }

        // 将最后一条发送出去
        if (PageArray[PageArray.Length - 1] != 1) {
          int minimumIndex = PageArray.Length - 1;
          // The last page carries only the remainder: in the example above, 10000 - 2*4096 = 1808
          // bytes plus the 4-byte number. This step runs only when the last page is
          // unacknowledged; MaxIndex then equals the last index, so the loop has left the stream
          // at that page's start.
          int length = (int)(TotalLength - minimumIndex * (long)BLOCK_LENGTH);
          if (length > 0) {
            reqPacket.Content = new byte[length + 4];
            fileStream.Read(reqPacket.Content, 0, length);
            Array.Copy(BitConverter.GetBytes(minimumIndex + 1), 0, reqPacket.Content, length, 4);
            SendNoBack(reqPacket.ToBytes(), TargetEP);
          }
        }
      }
      catch (Exception) {
        Close();
        RaiseFileProgressEvent(0, "IO错误，发送被中断！");
        return;
      }

      // 保证文件推送完成再进行下一步
      long oldTransLength = -1;
      // Polls every 500 ms until TransLength is unchanged between two samples, meaning
      // acknowledgements have paused, before working out what to resend.
      while (oldTransLength != TransLength) {
        oldTransLength = TransLength;
        Thread.Sleep(500);
      }

      // 文件发送完成，开始将其他文件块发送过去
      if (!IsCompleted && !IsClosed) {
        MinIndex = Array.IndexOf(PageArray, (byte)0, MinIndex);
        if (MinIndex < 0) return;// 各页都已收到回执，发送即将完成
        // MaxIndex becomes one past the last unacknowledged page, unless that page is the final
        // one, which the tail step sends instead.
        MaxIndex = Array.LastIndexOf(PageArray, (byte)0, MaxIndex);
        if (MaxIndex != PageArray.Length - 1) MaxIndex++;
        try {
          fileStream.Position = MinIndex * (long)BLOCK_LENGTH;
        }
        catch (Exception) {
          return;// 文件流已被关闭（发送完成或取消）
        }

        // The next pass runs on a new thread while this one ends.
        RunSendFileContent();
      }
    }

    void FileSendCompleted() {
      Close();
      // Sets TransLength to the exact total, which block-sized counting of acknowledgements may
      // have exceeded.
      TransLength = TotalLength;
      IsCompleted = true;
      RaiseFileProgressEvent(0, null);
    }

    public override void Close() {
      base.Close();
      try {
        // Closing the stream makes a running send pass fail on its next read or seek, which ends
        // that pass.
        fileStream?.Close();
      }
      catch (Exception) { }
    }

    #region 文件传输、重试机制

    void DealWithCallbackData(MsgPacket simplePacket) {
      // 判断是否同一批文件信息
      if (simplePacket.ID != MsgID) return;

      int pageIndex = simplePacket.Page - 1;// 当前页码
      if (pageIndex < 0 || pageIndex >= PageArray.Length) return;
      lock (sendcount_lock) {
        // Duplicate acknowledgements return here, so each page is counted only once.
        if (PageArray[pageIndex] == 1) return;
        PageArray[pageIndex] = 1;

        TransLength += BLOCK_LENGTH;
        // Uses >= because the short final page is counted as a whole block and can push
        // TransLength past TotalLength.
        if (TransLength >= TotalLength) {
          FileSendCompleted();
        }
      }
    }
    #endregion
  }
}
