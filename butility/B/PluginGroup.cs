using System.Collections.Generic;
using System.Data;
using Galrarix.B.DB;
using Galrarix.Data;

namespace Galrarix.B
{
    /// <summary>
    /// The plug-in groups of the main window's plug-in panel (md_plugin_group in data.db). Group names are unique.
    /// </summary>
    public static class PluginGroup
    {
        private class PluginGroupDAL : LocalBaseDAL
        {
            public override string TableName { get { return "md_plugin_group"; } }
            public override string ConnectionKey { get { return "data"; } }
            protected override void ExecutUpgrade() { }
        }

        public static List<PluginGroupObj> GetAllGroup()
        {
            return ConvertToList(new PluginGroupDAL().GetList("SortID,ID").Tables[0]);
        }

        public static PluginGroupObj GetGroupByID(int id)
        {
            return First(new PluginGroupDAL().GetList("", new SearchParameter("ID", id)));
        }

        /// <summary>
        /// The default group; null when there is none.
        /// </summary>
        public static PluginGroupObj IsExistsDefalutGroup()
        {
            return First(new PluginGroupDAL().GetList("SortID", new SearchParameter("IsDefaultGroup", 1)));
        }

        public static bool IsExistsByID(int id)
        {
            return GetGroupByID(id) != null;
        }

        public static int GetGroupMaxSortID()
        {
            DataTable dt = new PluginGroupDAL().GetList("max(SortID) SortID", "").Tables[0];
            return MdConvert.ToInt32(dt.Rows[0]["SortID"], 0);
        }

        /// <summary>
        /// Adds a group and returns its ID; -1 when a group of that name exists.
        /// </summary>
        public static int AddGroup(PluginGroupObj obj)
        {
            PluginGroupDAL dal = new PluginGroupDAL();
            if (IsExistsName(obj.GroupName, 0))
                return -1;
            dal.Add(new Col("SortID", obj.SortID), new Col("GroupName", obj.GroupName), new Col("IsDefaultGroup", obj.IsDefaultGroup ? 1 : 0));
            return First(dal.GetList("ID desc", new SearchParameter("GroupName", obj.GroupName))).ID;
        }

        /// <summary>
        /// Renames a group; false when another group has that name.
        /// </summary>
        public static bool UpdateGroup(PluginGroupObj obj)
        {
            if (IsExistsName(obj.GroupName, obj.ID))
                return false;
            return new PluginGroupDAL().Update(obj.ID, new[] { new Col("GroupName", obj.GroupName) }) > 0;
        }

        public static bool UpdateGroupSort(PluginGroupObj obj)
        {
            return new PluginGroupDAL().Update(obj.ID, new[] { new Col("SortID", obj.SortID) }) > 0;
        }

        /// <summary>
        /// Makes a group the only default one; with 0, the first group.
        /// </summary>
        public static bool SetDefaultGroup(int id)
        {
            if (id == 0)
            {
                List<PluginGroupObj> all = GetAllGroup();
                if (all.Count == 0)
                    return false;
                id = all[0].ID;
            }
            PluginGroupDAL dal = new PluginGroupDAL();
            if (dal.Update(id, new[] { new Col("IsDefaultGroup", 1) }) == 0)
                return false;
            dal.Update(new[] { new Col("IsDefaultGroup", 0) }, new SearchParameter("ID", id, OperateChar.小于), new SearchParameter("IsDefaultGroup", 1));
            dal.Update(new[] { new Col("IsDefaultGroup", 0) }, new SearchParameter("ID", id, OperateChar.大于), new SearchParameter("IsDefaultGroup", 1));
            return true;
        }

        public static bool DeleteGroupByID(int id)
        {
            return new PluginGroupDAL().Delete(id) > 0;
        }

        private static bool IsExistsName(string name, int exceptId)
        {
            foreach (PluginGroupObj group in ConvertToList(new PluginGroupDAL().GetList("", new SearchParameter("GroupName", name)).Tables[0]))
            {
                if (group.ID != exceptId)
                    return true;
            }
            return false;
        }

        private static PluginGroupObj First(DataSet ds)
        {
            List<PluginGroupObj> list = ConvertToList(ds.Tables[0]);
            return list.Count > 0 ? list[0] : null;
        }

        private static List<PluginGroupObj> ConvertToList(DataTable dt)
        {
            List<PluginGroupObj> list = new List<PluginGroupObj>();
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(new PluginGroupObj
                {
                    ID = MdConvert.ToInt32(dr["ID"], 0),
                    SortID = MdConvert.ToInt32(dr["SortID"], 0),
                    GroupName = MdConvert.ToString(dr["GroupName"], ""),
                    IsDefaultGroup = MdConvert.ToInt32(dr["IsDefaultGroup"], 0) == 1
                });
            }
            return list;
        }
    }
}
