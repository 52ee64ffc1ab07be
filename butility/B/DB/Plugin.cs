/*
 * Stores and orders plugin records in the md_plugin table through PluginDAL, and finds plugins
 * installed on disk. Add, Delete, Update and Query check their arguments and each create a fresh
 * PluginDAL; the higher-level methods build SearchParameter lists and go through them. Rows come
 * back as a DataSet, and ConvertToList turns them into PluginObj items, one per GUID. The SortID
 * column holds display order: GetMaxSortId gives the next free value, and SaveLocationChange and
 * SaveSort shift or swap values to move one plugin.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galrarix;
using System.IO;
using Galrarix.Drawing;
using Galrarix.B.DB;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    public static class Plugin
    {
        public static int Add(List<Galrarix.Data.Col> cols)
        {
            var dal = new PluginDAL();
            // A null or empty column list is rejected before it reaches the DAL.
            if (cols == null || cols.Count==0)
            {
                throw new ArgumentException("添加参数有误!");
            }

            return dal.Add(cols);
        }
        public static bool Add(PluginObj obj)
        {
            var dal = new PluginDAL();
            if (obj == null)
            {
                throw new ArgumentException("添加参数有误!");
            }

            // Looks up existing rows by GUID to choose between insert and update. ConvertToList
            // gives null when nothing matches, hence both checks below.
            var list = GetPluginByGUID(obj.GUID);
            var cols = new List<Col>();
            cols.Add(new Col("Name", obj.Name));
            cols.Add(new Col("SoftID", obj.SoftID));
            cols.Add(new Col("GUID", obj.GUID));
            cols.Add(new Col("Description", obj.Description));
            cols.Add(new Col("Version", obj.Version));
            cols.Add(new Col("SortID", obj.SortID));
            cols.Add(new Col("PluginPath", obj.PluginPath));
            cols.Add(new Col("GroupID", obj.PGroupID));
            // Icon must be a Bitmap, since it is cast before being turned into a byte array for
            // storage.
            cols.Add(new Col("Icon", ImageHelper.BitmapToByteArray((System.Drawing.Bitmap)obj.Icon)));

            cols.Add(new Col("Size", obj.Size));
            cols.Add(new Col("CPath", obj.CPath));
            if (list == null || list.Count==0)
            {
                // For a new GUID the row is inserted, returning true when the DAL reports a
                // positive result.
                return dal.Add(cols) > 0;
            }
            else
            {
                var searchs = new SearchParameter[]
                {
                    new SearchParameter("GUID",obj.GUID)
                };
                // For a known GUID every column above overwrites the existing row. The method
                // returns false whatever the update count, so false here does not mean failure.
                Update(cols.ToArray(), searchs);
                return false;
            }
            
        }

        public static int Delete(List<Galrarix.Data.SearchParameter> searchs)
        {
            var dal = new PluginDAL();
            if (searchs == null || searchs.Count==0)
            {
                throw new ArgumentException("查询参数有误!");
            }

            return dal.Delete(searchs);
        }

        /// <summary>
        /// Both the new values and at least one condition are required; an empty condition list
        /// throws rather than updating every row.
        /// </summary>
        public static int Update(Col[] cols, params SearchParameter[] searchs)
        {
            var dal = new PluginDAL();
            if (cols == null || cols.Length==0)
            {
                throw new ArgumentException("更新参数有误!");
            }
            if (searchs == null || searchs.Length==0)
            {
                throw new ArgumentException("查询参数有误!");
            }
            return dal.Update(cols, searchs);
        }
        public static DataSet Query(string fields, string orderby, List<SearchParameter> list)
        {
           var dal=new PluginDAL();
           // An empty field list means all columns, but an empty condition list throws. That is
           // why callers that want every row pass ID greater than 0.
           if (string.IsNullOrEmpty(fields))
           {
               fields = "*";
           }

           if (list == null || list.Count==0)
           {
               throw new ArgumentException("查询参数有误!");
           }
            return dal.GetList(fields,orderby,list);
        }

        public static int GetPluginSortId(string guid)
        {
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("GUID", guid));
            // Reads SortID from the first matching row. With no row for the GUID, Rows[0] throws,
            // and a non-numeric value makes int.Parse throw.
            return int.Parse(Query("SortID", "", list).Tables[0].Rows[0]["SortID"].ToString());
        }

        /// <summary>
        /// Moves one plugin to SortID location by shifting the rows between the old and new
        /// positions by one, then writing location into the moved row. Returns true only when both
        /// updates touch a row, and false when location equals the current value.
        /// </summary>
        public static bool SaveLocationChange(int location, string guid)
        {
            bool flag = false;
            int cur = GetPluginSortId(guid);
            if (location < cur)
            {
                var list = new List<SearchParameter>();
                list.Add(new SearchParameter("SortID", location, OperateChar.大于等于, LogicChar.AND));
                list.Add(new SearchParameter("SortID", cur, OperateChar.小于等于));
                DataSet ds = Query("SortID", "", list);
                DataTable dt = ds.Tables[0];

                // Moving up, e.g. cur 5 to location 2: rows with SortID 2 to 5 get SortID+1, so
                // 2,3,4 become 3,4,5 and the moved row briefly 6; then the moved row is set to 2.
                if (Update(new Col[] { new Col("SortID", "SortID+1", true) }, list.ToArray()) > 0)
                {
                    Col[] cols = new Col[] { new Col("SortID", location) };
                    SearchParameter[] _searchs = { new SearchParameter("GUID", guid) };
                    if (Update(cols, _searchs) > 0)
                    {
                        flag = true;
                    }
                }
            }
            else if (location > cur)
            {
                var list = new List<SearchParameter>();
                list.Add(new SearchParameter("SortID", cur, OperateChar.大于等于, LogicChar.AND));
                list.Add(new SearchParameter("SortID", location, OperateChar.小于等于));
                DataSet ds = Query("SortID", "", list);
                DataTable dt = ds.Tables[0];
                // Moving down, e.g. cur 2 to location 5: rows with SortID 2 to 5 get SortID-1, so
                // 3,4,5 become 2,3,4 and the moved row briefly 1; then it is set to 5.
                if (Update(new Col[] { new Col("SortID", "SortID-1", true) }, list.ToArray()) > 0)
                {
                    Col[] cols = new Col[] { new Col("SortID", location) };
                    SearchParameter[] _searchs = { new SearchParameter("GUID", guid) };
                    if (Update(cols, _searchs) > 0)
                    {
                        flag = true;
                    }
                }
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Swaps SortID between the plugin with guid and the one currently at index, but only when
        /// isreplace is true. With isreplace false the lookups still run but nothing is written.
        /// </summary>
        public static void SaveSort(bool isreplace, int index, string guid)
        {
            int location = index;
            int cur = GetPluginSortId(guid);
            string tempguid = "";
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("ID", 0, OperateChar.大于));
            DataTable dt = Query("*", "SortID desc", list).Tables[0];
            // Scans all rows for the one whose SortID equals the target; if several share it, the
            // last one in descending order wins.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (int.Parse(dt.Rows[i]["SortID"].ToString()) == location)
                {
                    tempguid = dt.Rows[i]["GUID"].ToString();
                }
            }

            if (isreplace)
            {
                // The moved plugin takes the target position first, then the plugin found at that
                // position takes the moved plugin's old SortID.
                Col[] cols1 = new Col[] { new Col("SortID", location) };
                SearchParameter[] _searchs1 = { new SearchParameter("GUID", guid) };
                Update(cols1, _searchs1);

                Col[] cols2 = new Col[] { new Col("SortID", cur) };
                SearchParameter[] _searchs2 = { new SearchParameter("GUID", tempguid) };
                Update(cols2, _searchs2);
            }
        }

        /// <summary>
        /// Returns one past the highest SortID, e.g. 8 when the largest is 7, or 1 when the table
        /// is empty. Rows come sorted descending, so the first row holds the maximum.
        /// </summary>
        public static int GetMaxSortId()
        {
            int sortid = 0;
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("ID", 0, OperateChar.大于));
            DataTable dt = Query("*", "SortID desc", list).Tables[0];

            if (dt.Rows.Count > 0)
            {
                sortid = int.Parse(dt.Rows[0]["SortID"].ToString()) + 1;
            }
            else
            {
                sortid = 1;
            }
            return sortid;
        }

        /// <summary>
        /// Turns the first table into PluginObj items, or returns null rather than an empty list
        /// when the table has no rows.
        /// </summary>
        public static List<PluginObj> ConvertToList(DataSet ds)
        {
            List<PluginObj> list = new List<PluginObj>();
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A row whose GUID is already in the list is skipped, so the first row for
                    // each GUID wins.
                    PluginObj obj = list.Find(x => { return x.GUID == dt.Rows[i]["GUID"].ToString(); });

                    if (obj == null)
                    {
                        PluginObj kj = new PluginObj();
                        kj.Name = dt.Rows[i]["Name"].ToString();
                        kj.SoftID = (int)MdConvert.ToInt32(dt.Rows[i]["SoftID"], 0);
                        kj.GUID = dt.Rows[i]["GUID"].ToString();
                        kj.ID = (int)MdConvert.ToInt32(dt.Rows[i]["ID"], 0);
                        kj.PluginPath = dt.Rows[i]["PluginPath"].ToString();
                        kj.SortID = (int)MdConvert.ToInt32(dt.Rows[i]["SortID"], 0);
                        kj.Description = dt.Rows[i]["Description"].ToString();
                        kj.PGroupID = (int)MdConvert.ToInt32(dt.Rows[i]["GroupID"], 0);
                        kj.Version = (string)MdConvert.ToString(dt.Rows[i]["Version"], "");
                        // An empty Size is replaced with the text 未知大小 (unknown size).
                        kj.Size = MdConvert.ToString(dt.Rows[i]["Size"],"") == "" ? "未知大小" : MdConvert.ToString(dt.Rows[i]["Size"],"");
                        kj.CPath = (string)MdConvert.ToString(dt.Rows[i]["CPath"], "");
                        try
                        {
                            // A missing or undecodable icon throws here and the exception is
                            // swallowed, leaving Icon unset while the plugin is still added.
                            MemoryStream ms = new MemoryStream(dt.Rows[i]["icon"] as byte[]);
                            using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                            {
                                // The image is copied into a new Bitmap before the using block
                                // disposes the one read from the stream.
                                kj.Icon = new System.Drawing.Bitmap(img);
                            }
                            ms.Close();
                        }
                        catch(Exception ex)
                        {
                        }
                        list.Add(kj);
                    }
                }
                return list;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// With isall true every row is returned. Otherwise only four fixed GUIDs are selected
        /// through an IN condition, whose list text is passed as a single value. Results are
        /// ordered by SortID descending.
        /// </summary>
        public static List<PluginObj> GetSortAllPlugin(bool isall = false)
        {
            PluginDAL dal = new PluginDAL();
            var list = new List<SearchParameter>();
            if (isall)
            {
                list.Add(new SearchParameter("ID", 0, OperateChar.大于));
            }
            else
            {
                list.Add(new SearchParameter("GUID", "'0101','0108','0109','0501'", OperateChar.@in));
            }

            return ConvertToList(Query("*", "SortID desc", list));
        }

        /// <summary>
        /// Returns true when at least one row with that GUID was deleted.
        /// </summary>
        public static bool DeletePluginByGuid(string guid)
        {
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("GUID", guid));
            if (Delete(list) > 0)
            {
                return true;
            }
            return false;
        }

        public static List<PluginObj> GetPluginByGUID(string guid)
        {
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("GUID", guid));
            return ConvertToList(Query("*", "", list));
        }

        public static List<PluginObj> GetPluginByGroupID(int gorupid)
        {
            var dal = new PluginDAL();
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("GroupID", gorupid, OperateChar.等于));
            // Unlike the other lookups, group results are sorted by SortID ascending.
            return ConvertToList(Query("*", "SortID asc", list));
        }

        /// <summary>
        /// Scans each subfolder of the plugin folder under the startup path, creating that folder
        /// if it is absent. In each subfolder it loads only a file named app.dll lying directly
        /// inside, via Galrarix.B.Plugin.GetPluginObjByPath. Errors for a file are swallowed and
        /// null results are dropped, so the list may be empty but is never null.
        /// </summary>
        public static List<PluginObj> GetLocalPlugin()
        {
            List<PluginObj> result = new List<PluginObj>();
            var dir = MdUtility.StartupPath + "plugin";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string[] dirs = Directory.GetDirectories(dir);
            foreach (var dd in dirs)
            {
                var foldName = dd.Substring(dd.LastIndexOf("\\") + 1);
                var libpath = dd + "\\app.dll";
                foreach (var d in Directory.GetFiles(dd))
                {
                    try
                    {
                        // The comparison is an exact string match against the folder path plus
                        // \app.dll, so it depends on the case and separators that
                        // Directory.GetFiles returns.
                        if (d.Equals(libpath))
                        {
                            var obj = Galrarix.B.Plugin.GetPluginObjByPath(libpath);
                            if (obj != null)
                            {
                                result.Add(obj);
                            }
                        }
                    }
                    catch (Exception err)
                    {

                    }
                }

            }
            return result;
        }
    }
}
