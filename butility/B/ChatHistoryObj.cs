using System;

namespace Galrarix.B
{
    /// <summary>
    /// One chat record. The target user fields describe the other party in both directions;
    /// MessageDirect says who sent it.
    /// </summary>
    public class ChatHistoryObj
    {
        /// <summary>
        /// 记录编号 (md_message.ID)
        /// </summary>
        public int MsgID { get; set; }

        public int TargetUserId { get; set; }

        public int TargetUserCompID { get; set; }

        public string TargetUserCompName { get; set; }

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
