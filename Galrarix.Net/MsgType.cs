namespace Galrarix.Net
{
    /// <summary>
    /// 消息类型（在线路上占1个字节）
    /// </summary>
    public enum MsgType
    {
        Undefined = 0,
        /// <summary>
        /// 收到消息的回执
        /// </summary>
        Answer,

        // 局域网上下线
        Broadcast,
        BroadcastMe,
        BroadcastOffline,

        // 消息服务器长连接
        ClientLongLink,
        ClientOffline,
        StopLogin,

        Text,
        Shake,

        // 文件传输
        SendFileRequest,
        SendFileResponse,
        CancelFile,
        SendPictureComplete,
        MakeAHoleRequest,
        MakeAHoleResponse,
        FileData,
        FileCallback,
        FileCompleted,

        ModelMessage,
        ModelMessage2,
        RepairLinkRequest,
        ChangeLineState,
        ChangeLineState1,
        ChangeLineState2,
        BeQuit,
        GroupMsg2,
        ShopReply,
        RemoteShopMsg,

        // 同一消息在各处的其他名称，值相同，收发两端才能对上
        /// <summary>
        /// 文件发送请求（局域网收方 MdUDP、018 MainWindow 的叫法）
        /// </summary>
        SendFileNotice = SendFileRequest,
        File = SendFileRequest,
        /// <summary>
        /// 取消文件传输
        /// </summary>
        SendFileCancelled = CancelFile,
        FileCancel = CancelFile,
        /// <summary>
        /// 小图片已上传到服务器的通知
        /// </summary>
        FileUploadCompleteNotice = SendPictureComplete,
    }

    /// <summary>
    /// 消息来源通道
    /// </summary>
    public enum ChannelType
    {
        CSharp_ClientSrc,
    }
}
