using System.Collections.Generic;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 临时消息: the chats open now, the users whose messages are not read yet, and the files offered while no
    /// chat with their sender was open. (It needs Galrarix.Net.MsgPacket, so it is built with 011, not in butility.)
    /// </summary>
    public static class TempMessage
    {
        public static List<int> ExistNoReadMessageUsers { get; } = new List<int>();

        public static List<int> CurrentChatUsers { get; } = new List<int>();

        public static List<MsgPacket> NoOpenedFileReceiveList { get; } = new List<MsgPacket>();

        public static void AddMessage(int userId)
        {
            if (!ExistNoReadMessageUsers.Contains(userId))
                ExistNoReadMessageUsers.Add(userId);
        }

        public static void AddFile(MsgPacket msg)
        {
            NoOpenedFileReceiveList.Add(msg);
        }
    }
}
