using System;
using System.Collections.Generic;
using System.Data;
using Galrarix.B.DB;
using Galrarix.Data;

namespace Galrarix.B
{
    /// <summary>
    /// 消息状态 (ChatHistoryObj.Status, md_message.Status).
    /// </summary>
    public enum MessageState
    {
        /// <summary>
        /// 已收到，未读 (no chat with the sender was open)
        /// </summary>
        SendSuccess = 0,
        /// <summary>
        /// 已收到，已读
        /// </summary>
        ReceiveComplete = 1,
        /// <summary>
        /// 发出
        /// </summary>
        Sending = 2
    }

    /// <summary>
    /// 聊天记录 (md_message in data.db). The other party of a record (ChatHistoryObj.Target*) is stored in the
    /// Friend* columns, RecordTime in CreateTime.
    /// </summary>
    public static class ChatHistory
    {
        /// <summary>
        /// Saves a record and makes it the last one with its user in the recent contacts.
        /// </summary>
        public static bool AddMsgRecord(ChatHistoryObj obj)
        {
            int n = new MessageDAL().Add(
                new Col("FriendCompID", obj.TargetUserCompID),
                new Col("FriendCompName", obj.TargetUserCompName),
                new Col("FriendID", obj.TargetUserId),
                new Col("FriendMelvaria", obj.TargetUserMelvaria),
                new Col("FriendName", obj.TargetUserName),
                new Col("Content", obj.Content),
                new Col("MsgDirect", ((int)obj.MessageDirect).ToString()),
                new Col("MsgType", ((int)obj.MessageType).ToString()),
                new Col("FilePath", obj.FilePath),
                new Col("Status", obj.Status),
                new Col("CreateTime", obj.RecordTime));
            RecentLink.Save(obj);
            return n > 0;
        }

        /// <summary>
        /// The last count records already read with a user, the oldest first.
        /// </summary>
        public static List<ChatHistoryObj> GetTopCountReadMsg(int userId, int count)
        {
            int total = 0;
            List<ChatHistoryObj> list = ConvertToList(new MessageDAL().GetList(1, count, "CreateTime desc,ID desc", ref total,
                new SearchParameter("FriendID", userId), new SearchParameter("Status", (int)MessageState.SendSuccess, OperateChar.大于)));
            list.Reverse();
            return list;
        }

        /// <summary>
        /// The records from a user not read yet, the oldest first.
        /// </summary>
        public static List<ChatHistoryObj> GetNoReadChatList(int userId)
        {
            return ConvertToList(new MessageDAL().GetList("CreateTime,ID", new SearchParameter("FriendID", userId), new SearchParameter("Status", (int)MessageState.SendSuccess)));
        }

        public static bool UpdateMsgStatus(int msgId, int status)
        {
            return new MessageDAL().Update(msgId, new[] { new Col("Status", status) }) > 0;
        }

        /// <summary>
        /// The records with a user, the latest first; a content keeps those that contain it, a time those of its day.
        /// </summary>
        public static List<ChatHistoryObj> GetChatList(int userId, string content, DateTime? time)
        {
            List<SearchParameter> searchs = new List<SearchParameter> { new SearchParameter("FriendID", userId) };
            if (!string.IsNullOrEmpty(content))
                searchs.Add(new SearchParameter("Content", "%" + content + "%", OperateChar.like));
            if (time != null)
            {
                searchs.Add(new SearchParameter("CreateTime", time.Value.Date, OperateChar.大于等于));
                searchs.Add(new SearchParameter("CreateTime", time.Value.Date.AddDays(1), OperateChar.小于));
            }
            return ConvertToList(new MessageDAL().GetList("CreateTime desc,ID desc", searchs));
        }

        private static List<ChatHistoryObj> ConvertToList(DataSet ds)
        {
            List<ChatHistoryObj> list = new List<ChatHistoryObj>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                list.Add(new ChatHistoryObj
                {
                    MsgID = MdConvert.ToInt32(dr["ID"], 0),
                    TargetUserId = MdConvert.ToInt32(dr["FriendID"], 0),
                    TargetUserMelvaria = MdConvert.ToString(dr["FriendMelvaria"], ""),
                    TargetUserName = MdConvert.ToString(dr["FriendName"], ""),
                    TargetUserCompID = MdConvert.ToInt32(dr["FriendCompID"], 0),
                    TargetUserCompName = MdConvert.ToString(dr["FriendCompName"], ""),
                    Content = MdConvert.ToString(dr["Content"], ""),
                    RecordTime = Convert.ToDateTime(dr["CreateTime"]),
                    MessageType = (MessageType)MdConvert.ToInt32(dr["MsgType"], 0),
                    MessageDirect = (MessageDirect)MdConvert.ToInt32(dr["MsgDirect"], 0),
                    FilePath = MdConvert.ToString(dr["FilePath"], ""),
                    Status = MdConvert.ToInt32(dr["Status"], 0)
                });
            }
            return list;
        }
    }
}
