using System.Collections.Generic;
using System.Linq;
using Galrarix.B.model;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 操作类型 (frmFriendGroup adds or modifies a group).
    /// </summary>
    public enum OperationType
    {
        Add = 0,
        Modify = 1
    }

    /// <summary>
    /// 资源分组: changes of the signed-in user's resource groups and of the friends in them, on the server.
    /// </summary>
    public static class ResGroup
    {
        /// <summary>
        /// Adds a group; on success obj.ID is the new group's.
        /// </summary>
        public static bool Add(MyResGroupObj obj)
        {
            JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IAddResGroup, Fields(obj));
            if (MdConvert.ToString(result.Get("State"), "") != "1")
                return false;
            obj.ID = MdConvert.ToInt32(result.Get("Data"), 0);
            return true;
        }

        public static bool UpdateGroup(MyResGroupObj obj)
        {
            Dictionary<string, string> para = Fields(obj);
            para.Add("id", obj.ID.ToString());
            string msg = "";
            return MyResource.Post(InterfaceUrl.IUpdateResGroup, para, "", ref msg);
        }

        /// <summary>
        /// Saves the groups' OrderID.
        /// </summary>
        public static bool ChangeResGroupOrder(List<ResourceGroupObj> groups, ref string msg)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            // "id:order,id:order"
            para.Add("orders", string.Join(",", groups.Select(g => g.ID + ":" + g.OrderID)));
            para.Add("userid", UserConfig.LoginUserID.ToString());
            return MyResource.Post(InterfaceUrl.IChangeResGroupOrder, para, "保存成功", ref msg);
        }

        /// <summary>
        /// Takes a friend out of the signed-in user's group.
        /// </summary>
        public static bool DeleteResUser(int userId, int groupId, int loginUserId, ref string msg)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("friendid", userId.ToString());
            para.Add("groupid", groupId.ToString());
            para.Add("userid", loginUserId.ToString());
            return MyResource.Post(InterfaceUrl.IDeleteResUser, para, "删除成功", ref msg);
        }

        private static Dictionary<string, string> Fields(MyResGroupObj obj)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("Name", obj.Name);
            para.Add("ParentID", obj.ParentID.ToString());
            para.Add("GroupType", obj.GroupType.ToString());
            para.Add("ItemType", obj.ItemType.ToString());
            para.Add("CreateUser", obj.CreateUser);
            para.Add("CompID", obj.CompID.ToString());
            return para;
        }
    }
}
