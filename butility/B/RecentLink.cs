using System;
using System.Collections.Generic;
using System.Data;
using Galrarix.B.DB;
using Galrarix.Data;

namespace Galrarix.B
{
    /// <summary>
    /// 最近联系人 (md_linkman in data.db): one row per friend, holding the last chat record with them.
    /// ChatHistory.AddMsgRecord writes it.
    /// </summary>
    public static class RecentLink
    {
        private class LinkmanDAL : LocalBaseDAL
        {
            public override string TableName { get { return "md_linkman"; } }
            public override string ConnectionKey { get { return "data"; } }
            protected override void ExecutUpgrade() { }
        }

        /// <summary>
        /// The recent contacts, the latest first; count 0 gives all.
        /// </summary>
        public static List<BaseLeaf> GetList(int count)
        {
            List<BaseLeaf> list = new List<BaseLeaf>();
            foreach (DataRow dr in new LinkmanDAL().GetList("LinkTime desc,ID desc").Tables[0].Rows)
            {
                if (count > 0 && list.Count == count)
                    break;
                list.Add(new RecentLinkObj
                {
                    FriendUserID = MdConvert.ToInt32(dr["FriendID"], 0),
                    FriendMelvaria = MdConvert.ToString(dr["FriendMelvaria"], ""),
                    FriendName = MdConvert.ToString(dr["FriendName"], ""),
                    Time = Convert.ToDateTime(dr["LinkTime"]),
                    MsgType = MdConvert.ToString(dr["MsgType"], ""),
                    FilePath = MdConvert.ToString(dr["FilePath"], ""),
                    Content = MdConvert.ToString(dr["Content"], "")
                });
            }
            return list;
        }

        public static int Delete(List<SearchParameter> searchs)
        {
            return new LinkmanDAL().Delete(searchs);
        }

        /// <summary>
        /// Makes a chat record the last one of its friend.
        /// </summary>
        internal static void Save(ChatHistoryObj obj)
        {
            LinkmanDAL dal = new LinkmanDAL();
            Col[] cols =
            {
                new Col("FriendMelvaria", obj.TargetUserMelvaria),
                new Col("FriendName", obj.TargetUserName),
                new Col("LinkTime", obj.RecordTime),
                new Col("MsgType", ((int)obj.MessageType).ToString()),
                new Col("FilePath", obj.FilePath),
                new Col("Content", obj.Content)
            };
            if (dal.Update(cols, new SearchParameter("FriendID", obj.TargetUserId)) == 0)
                dal.Add(new List<Col>(cols) { new Col("FriendID", obj.TargetUserId) });
        }
    }
}
