using System;

using System.Net;

namespace Galrarix.Net
{

    /// <summary>
    /// 处理数据接收完成的方法声明
    /// </summary>
    /// <param name="datas">接收到的数据</param>
    delegate void ReceiveDataHandler(byte[] datas, IPEndPoint remoteEP);

    /// <summary>
    /// 处理接收到的简单结构消息数据包的方法
    /// </summary>
    /// <param name="simplePacket"></param>
    delegate void DealWithReceiveDataHandler(MsgPacket simplePacket, Byte[] datas, IPEndPoint remoteEP);


    /// <summary>
    /// 接收消息通知
    /// </summary>
    /// <param name="msg">返回的消息</param>
    public delegate void ReceiveMessageEventHandler(MsgPacket msg);

    /// <summary>
    /// 文件接收或发送状态变化处理
    /// </summary>
    /// <param name="msgid">消息ID</param>
    /// <param name="bytePerSecond">每秒字节数</param>
    /// <param name="sendLength">已发送或者已接收的字节数</param>
    /// <param name="totalLength">总共需要接收或发送的字节数</param>
    public delegate void FileProgressEventHandler(Int64 msgid, Int32 bytePerSecond, Int64 sendLength, Int64 totalLength, string errorMessage);


    /// <summary>
    /// 局域网用户上下线通知
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="remoteEP"></param>
    /// <param name="isOnline"></param>
    public delegate void LanUserOnlineChangedEventHandler(Int32 userId, IPEndPoint remoteEP, Boolean isOnline);
}
