using System;

namespace Galrarix.B
{
    /// <summary>
    /// Stored as an int, so the numeric values must stay fixed once chat history has been saved.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 文字类型
        /// </summary>
        Text = 0,
        /// <summary>
        /// 震动
        /// </summary>
        Shake = 1,
        /// <summary>
        /// 文件
        /// </summary>
        File = 2
    }

    /// <summary>
    /// Unnamed members count up from the previous one, so Go is 1.
    /// </summary>
    public enum MessageDirect
    {
        /// <summary>
        /// 表示来信
        /// </summary>
        Come = 0,

        /// <summary>
        /// 去信
        /// </summary>
        Go
    }

    /// <summary>
    /// One chat record. The target user fields describe the other party in both directions;
    /// MessageDirect says who sent it.
    /// </summary>
    public class ChatHistoryObj
    {
        public int TargetUserId { get; set; }

        public string TargetUserMelvaria { get; set; }

        /// <summary>
        /// 对方昵称
        /// </summary>
        public string TargetUserName { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime RecordTime { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// 消息方向
        /// </summary>
        public MessageDirect MessageDirect { get; set; }

        /// <summary>
        /// 文件路径，只用于是文件的情况下，记录保存的路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }
}
