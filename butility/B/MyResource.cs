using System.Collections;
using System.Collections.Generic;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 叶节点类型 (BaseLeaf.LeafType).
    /// </summary>
    public enum LeafType
    {
        Friend = 0,
        ResCompany = 1,
        Member = 2
    }

    /// <summary>
    /// 移动类型: what frmPersonMove moves, which decides the tree it offers (the organisation's or the resources').
    /// </summary>
    public enum MoveType
    {
        OrgMember,
        OrgGroup,
        ResComp,
        ResGroup
    }

    /// <summary>
    /// 我的资源: the signed-in user's resource groups, resource companies and friends (the server's ICompResources),
    /// kept until reloaded.
    /// </summary>
    public static class MyResource
    {
        private static List<BaseGroup> GroupList { get; set; }
        private static List<BaseLeaf> CompanyList { get; set; }

        public static List<BaseGroup> GetGroupList(bool reload)
        {
            if (!reload && GroupList != null)
                return GroupList;
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("userid", UserConfig.LoginUserID.ToString());
            para.Add("compid", UserConfig.LoginCompanyID.ToString());
            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.ICompResources, para).GetList();
            // A failed request keeps the groups loaded before.
            if (result.Count == 0 || MdConvert.ToString(result["State"], "") != "1")
                return GroupList ?? new List<BaseGroup>();
            List<BaseGroup> list = new List<BaseGroup>();
            foreach (Dictionary<string, object> value in (ArrayList)result["groups"])
            {
                list.Add(new ResourceGroupObj
                {
                    ID = MdConvert.ToInt32(value["ID"], 0),
                    Name = MdConvert.ToString(value["Name"], ""),
                    ParentID = MdConvert.ToInt32(value["ParentID"], 0),
                    OrderID = MdConvert.ToInt32(value["OrderID"], 0),
                    CompID = MdConvert.ToInt32(value["CompID"], 0)
                });
            }
            GroupList = list;
            return GroupList;
        }

        public static List<BaseLeaf> GetCompanyList(bool reload)
        {
            if (reload || CompanyList == null)
                CompanyList = Company.GetAllResouceList();
            return CompanyList;
        }

        public static List<BaseLeaf> GetFriendList(bool reload)
        {
            return User.GetFriendList(reload);
        }

        public static bool DeleteResComp(int compId, int createUser, int groupId, ref string msg)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("compid", compId.ToString());
            para.Add("CreateUser", createUser.ToString());
            para.Add("groupid", groupId.ToString());
            return Post(InterfaceUrl.IDeleteResComp, para, "删除成功", ref msg);
        }

        public static bool ChangeResComp(int oldGroupId, int newGroupId, int userId, int compId, ref string msg)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("oldgroupid", oldGroupId.ToString());
            para.Add("groupid", newGroupId.ToString());
            para.Add("userid", userId.ToString());
            para.Add("compid", compId.ToString());
            return Post(InterfaceUrl.IChangeResComp, para, "移动成功", ref msg);
        }

        public static bool DeleteResGroup(int groupId, out string msg)
        {
            msg = "";
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("groupid", groupId.ToString());
            para.Add("userid", UserConfig.LoginUserID.ToString());
            return Post(InterfaceUrl.IDeleteResGroup, para, "删除成功", ref msg);
        }

        /// <summary>
        /// Posts a change of the resources; msg gets ok on success, else the server's message.
        /// </summary>
        internal static bool Post(string api, Dictionary<string, string> para, string ok, ref string msg)
        {
            JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + api, para);
            if (MdConvert.ToString(result.Get("State"), "") == "1")
            {
                msg = ok;
                return true;
            }
            msg = MdConvert.ToString(result.Get("Message"), "访问网络失败！");
            return false;
        }
    }
}
