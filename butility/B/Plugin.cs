/*
 * Manages plugin records in three places: the local plugin table (through DB.Plugin and
 * DB.PluginDAL), the local download table (through PluginDown and DB.PluginDownDAL), and a remote
 * web API reached with Net.WebAPI.Get or Post. Every server method first checks that the reply's
 * "State" field equals "1", then reads a "Rows" or "Data" value and maps each dictionary onto
 * PluginObj, PluginClass, PluginUpdateObj or PluginInfoPart. Metadata can also come from a plugin
 * assembly or an XML description file. Reordering within a group shifts the SortID of the rows
 * between the old and new position by one before writing the moved row's new SortID. The update
 * checks send every download-table row to the server as a JSON array of SoftKey and Version pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;

namespace Galrarix.B
{
    /// <summary>
    /// 插件管理
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// Hands the caller's column list straight to DB.Plugin.Add and returns its integer result
        /// unchanged.
        /// </summary>
        public static int AddPlugin(List<Galrarix.Data.Col> cols)
        {
            return Galrarix.B.DB.Plugin.Add(cols);
        }

        /// <summary>
        /// 启用插件
        /// </summary>
        /// <param name="plugin"></param>
        /// <returns></returns>
        public static bool StartPlugin(PluginObj plugin)
        {
            // Enabling a plugin means inserting its record through the PluginObj overload of
            // DB.Plugin.Add. InitializeFixedPlugin uses this to create its built-in entries.
            return Galrarix.B.DB.Plugin.Add(plugin);
        }

        /// <summary>
        /// 删除插件
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool DeletePluginByGuid(string guid)
        {
            return Galrarix.B.DB.Plugin.DeletePluginByGuid(guid);
        }

        /// <summary>
        /// 获取所有插件
        /// </summary>
        /// <returns></returns>
        public static List<PluginObj> GetAllPlugin()
        {
            return Galrarix.B.DB.Plugin.GetSortAllPlugin(false);
        }

        /// <summary>
        /// Returns the first matching record, or null when the lookup yields null or an empty list.
        /// InitializeFixedPlugin treats null as "not yet created".
        /// </summary>
        public static PluginObj GetPluginByGuid(string guid)
        {
            List<PluginObj> list = Galrarix.B.DB.Plugin.GetPluginByGUID(guid);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// 保存位置
        /// </summary>
        /// <param name="location"></param>
        /// <param name="guid"></param>
        public static void SaveLocationChange(int location, string guid)
        {
            // Takes no group id, unlike SaveLoactionChangeByGroup below, and leaves all reordering
            // to DB.Plugin.SaveLocationChange.
            DB.Plugin.SaveLocationChange(location, guid);
        }

        /// <summary>
        /// 保存位置
        /// </summary>
        /// <param name="location"></param>
        /// <param name="guid"></param>
        public static void SaveLoactionChangeByGroup(int location, string guid, int groupid)
        {
            // The DAL instance is only used by the upward branch's query.
            DB.PluginDAL dal = new DB.PluginDAL();
            // The current SortID is read before any shift, so it can be compared with the target.
            // When location equals sortid, neither branch runs and nothing changes.
            int sortid = DB.Plugin.GetPluginSortId(guid);
            // Moving up: the rows of the same group with SortID in [location, sortid) each move
            // down one place. For example, with sortid 5 and location 2, rows 2, 3 and 4 become 3,
            // 4 and 5, and the moved plugin then takes 2. Its own row, at 5, is outside the
            // half-open range and is not shifted.
            if (location < sortid)//向上
            {
                List<Galrarix.Data.SearchParameter> p = new List<Galrarix.Data.SearchParameter>();
                p.Add(new Galrarix.Data.SearchParameter("SortID", location, Galrarix.Data.OperateChar.大于等于, Galrarix.Data.LogicChar.与));
                p.Add(new Galrarix.Data.SearchParameter("SortID", sortid, Galrarix.Data.OperateChar.小于, Galrarix.Data.LogicChar.与));
                p.Add(new Galrarix.Data.SearchParameter("GroupID", groupid));
                DataTable dt = dal.GetList("SortID", "", p).Tables[0];

                // "SortID+1" with the true flag raises each matched row's own SortID. The moved
                // plugin is given its new position only when this shift touched at least one row.
                // If the range is empty, the plugin keeps its old SortID.
                if (DB.Plugin.Update(new Galrarix.Data.Col[] { new Galrarix.Data.Col("SortID", "SortID+1", true) }, p.ToArray()) > 0)
                {
                    DB.Plugin.Update(new Galrarix.Data.Col[] { new Galrarix.Data.Col("SortID", location) }, new Galrarix.Data.SearchParameter[] { new Galrarix.Data.SearchParameter("GUID", guid) });
                }
            }
            else if (location > sortid)//向下
            {
                List<Galrarix.Data.SearchParameter> p = new List<Galrarix.Data.SearchParameter>();
                // Unlike the upward branch, this range is closed at both ends and includes the
                // moved plugin's own row (SortID equal to sortid). That row is decremented
                // together with the others and then overwritten with location.
                p.Add(new Galrarix.Data.SearchParameter("SortID", sortid, Galrarix.Data.OperateChar.大于等于, Galrarix.Data.LogicChar.与));
                p.Add(new Galrarix.Data.SearchParameter("SortID", location, Galrarix.Data.OperateChar.小于等于, Galrarix.Data.LogicChar.与));
                p.Add(new Galrarix.Data.SearchParameter("GroupID", groupid));
                DataTable dt = DB.Plugin.Query("SortID", "", p).Tables[0];
                // Each row in the selected range is decremented by 1, and only then is the moved
                // tool set to the target location. For example, with sortid 2 and location 5, rows
                // 3, 4 and 5 become 2, 3 and 4, and the tool becomes 5.
                if (DB.Plugin.Update(new Galrarix.Data.Col[] { new Galrarix.Data.Col("SortID", "SortID-1", true) }, p.ToArray()) > 0)
                {
                    DB.Plugin.Update(new Galrarix.Data.Col[] { new Galrarix.Data.Col("SortID", location) }, new Galrarix.Data.SearchParameter[] { new Galrarix.Data.SearchParameter("GUID", guid) });
                }
            }
        }

        /// <summary>
        /// Passes the replace flag, the target index and the GUID through unchanged to
        /// DB.Plugin.SaveSort.
        /// </summary>
        public static void SaveSort(bool isreplace, int index, string guid)
        {
            DB.Plugin.SaveSort(isreplace, index, guid);
        }

        /// <summary>
        /// 获取本地插件信息
        /// </summary>
        /// <returns></returns>
        public static List<PluginObj> GetLocalPlugin()
        {
            return Galrarix.B.DB.Plugin.GetLocalPlugin();
        }

        /// <summary>
        /// 获取服务器上的插件信息
        /// </summary>
        /// <returns></returns>
        public static List<PluginObj> GetServerPlugin()
        {
            // Returns null when the server reports failure. Otherwise it returns a list, which is
            // empty when "Rows" has no entries.
            List<PluginObj> listPlugin = null;
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPlugin;
            Dictionary<string, string> param = new Dictionary<string, string>();
            JsonObj jsonObj = Net.WebAPI.Get(url);
            if (MdConvert.ToString(jsonObj.Get("State"), "") == "1")
            {
                Dictionary<string, object> jsonData = jsonObj.GetList();
                // Expects "Rows" to be an ArrayList of dictionaries. A missing key throws
                // KeyNotFoundException, and a different type throws InvalidCastException.
                System.Collections.ArrayList listSource = (ArrayList)jsonData["Rows"];
                listPlugin = new List<PluginObj>();
                for (int i = 0; i < listSource.Count; i++)
                {
                    Dictionary<string, object> jo = (Dictionary<string, object>)listSource[i];
                    PluginObj obj = new PluginObj();
                    // Server fields go into the raw sicon, surl and ssize properties rather than
                    // Icon and Size. ssize falls back to 0 when "size" cannot be converted.
                    obj.Name = jo["name"].ToString();
                    obj.GUID = jo["guid"].ToString();
                    obj.Description = jo["des"].ToString();
                    obj.Version = jo["ver"].ToString();
                    obj.sicon = jo["icon"].ToString();
                    obj.surl = jo["url"].ToString();
                    obj.ssize = MdConvert.ToInt32(jo["size"], 0);
                    listPlugin.Add(obj);
                }
            }
            return listPlugin;
        }

        /// <summary>
        /// Returns null on a failed reply. Otherwise it flattens the category tree under "Data"
        /// into one list through GetPluginClass.
        /// </summary>
        public static List<PluginClass> GetServerPluginClass()
        {
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginClass;
            JsonObj jsonObj = Net.WebAPI.Get(url);
            if (MdConvert.ToString(jsonObj.Get("State"), "") != "1")
            {
                return null;
            }
            Dictionary<string, object> jsonData = jsonObj.GetList();
            System.Collections.ArrayList listSource = (ArrayList)jsonData["Data"];
            List<PluginClass> listPluginClass = new List<PluginClass>();
            GetPluginClass(listSource, listPluginClass);
            return listPluginClass;
        }

        /// <summary>
        /// Appends each node before recursing into its "childs" array, which gives a depth-first,
        /// parent-first order. For example, root A with children B and C, where B has child D,
        /// yields A, B, D, C. Every node must carry a "childs" ArrayList; an empty one ends that
        /// branch.
        /// </summary>
        public static void GetPluginClass(System.Collections.ArrayList arrdata, List<PluginClass> ListPluginClass)
        {
            for (int i = 0; i < arrdata.Count; i++)
            {
                Dictionary<string, object> jo = (Dictionary<string, object>)arrdata[i];
                PluginClass obj = new PluginClass();
                obj.ID = jo["ID"].ToString();
                obj.PID = jo["PID"].ToString();
                obj.CPath = jo["CPath"].ToString();
                obj.CName = jo["CName"].ToString();
                // Convert.ToInt32 throws on a non-numeric SortID, whereas the MdConvert calls
                // elsewhere fall back to a default.
                obj.SortID = Convert.ToInt32(jo["SortID"]);
                ListPluginClass.Add(obj);
                var childs = (ArrayList)jo["childs"];
                if (childs.Count > 0)
                {
                    GetPluginClass(childs, ListPluginClass);
                }
            }
        }

        /// <summary>
        /// Sends page, count, q, cpath and sort as query parameters. Returns null on a failed
        /// reply; otherwise the result holds one page of plugins and the total count across all
        /// pages.
        /// </summary>
        public static PlugInPageReturnObj GetPluginObjByClass(int page, int count, string q, string CPath, string sort)
        {
            PlugInPageReturnObj pageReturnObj = new PlugInPageReturnObj();
            List<PluginObj> listPluginObj = new List<PluginObj>();
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginObj;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("page", page.ToString());
            param.Add("count", count.ToString());
            param.Add("q", q);
            param.Add("cpath", CPath);
            param.Add("sort", sort);
            JsonObj jsonObj = Net.WebAPI.Get(url, param);
            if (MdConvert.ToString(jsonObj.Get("State"), "") != "1")
            {
                return null;
            }
            Dictionary<string, object> data = jsonObj.GetList();
            // "Count" is the server's total; it falls back to 0 when it cannot be converted.
            pageReturnObj.TotoalCount = MdConvert.ToInt32(data["Count"], 0);
            ArrayList arrData = (ArrayList)data["Rows"];
            foreach (Dictionary<string, object> jo in arrData)
            {
                PluginObj obj = new PluginObj();
                // SoftKey becomes the local GUID and the numeric ID becomes SoftID.
                // GetNewPluginInfo uses the same mapping for a single item.
                obj.GUID = jo["SoftKey"].ToString();
                obj.SoftID = MdConvert.ToInt32(jo["ID"], 0);
                obj.Description = jo["Summary"].ToString();
                try
                {
                    // The icon is fetched per row from the picture server, with a fixed prefix,
                    // the row ID and ".png". Any failure is swallowed and leaves Icon null, so one
                    // bad image does not drop the row.
                    obj.Icon = AppUtility.GetImageByUrl(AppUtility.PicHttpServer() + "c29mdC9sb2dv_" + jo["ID"].ToString() + ".png");
                }
                catch (Exception)
                {
                }
                // A size of 0, or one that cannot be converted, becomes a fixed placeholder text.
                // Any other size is kept as the raw text without a unit, unlike
                // PluginDown.ConvertToList, which appends "MB".
                obj.Size = (MdConvert.ToDouble(jo["SoftSize"], 0) == 0 ? "未知大小" : jo["SoftSize"].ToString());
                obj.Name = jo["SoftName"].ToString();
                obj.CPath = jo["CPath"].ToString();
                obj.PluginPath = jo["BaseFile"].ToString();
                obj.Version = jo["Version"].ToString();
                // The download address joins the download server, a fixed prefix, SoftID and
                // ".mp".
                obj.surl = AppUtility.DownHttpServer() + "c29mdC9kb3dubG9hZA==_" + obj.SoftID + ".mp";
                listPluginObj.Add(obj);
            }
            pageReturnObj.PuginList = listPluginObj;
            return pageReturnObj;
        }


        /// <summary>
        /// Reads the name, GUID, icon, description and version through PluginLoader. PluginPath
        /// keeps the original casing but is cut at the last case-insensitive "plugin". For example,
        /// "bin\Plugin\0101\app.dll" gives "Plugin\0101\app.dll". A path without "plugin" makes
        /// LastIndexOf return -1, and Substring then throws.
        /// </summary>
        public static PluginObj GetPluginObjByPath(string file)
        {
            var res = new PluginObj();
            var manager = new Galrarix.Plugin.PluginLoader(file);
            res.GUID = manager.GUID;
            res.Icon = manager.Icon;
            res.Name = manager.Name;
            res.Description = manager.Description;
            res.Version = manager.Version;
            res.PluginPath = file.Substring(file.ToLower().LastIndexOf("plugin"));
            return res;
        }

        /// <summary>
        /// Loads the assembly and takes the first exported type that implements an interface named
        /// "IPlugin". It creates that type with its parameterless constructor and copies properties
        /// matched by upper-cased name. Returns null when no exported type qualifies.
        /// </summary>
        public static PluginObj GetPluginObjByPath2(string file)
        {
            var res = new PluginObj();
            var ass = System.Reflection.Assembly.LoadFrom(file);
            var types = ass.GetExportedTypes();
            foreach (var t in types)
            {
                // Runs on every loop pass. The search for "Plugin" here is case-sensitive, unlike
                // the lower-cased search in GetPluginObjByPath.
                res.PluginPath = file.Substring(file.LastIndexOf("Plugin"));
                if (t.GetInterface("IPlugin") != null)
                {
                    var plugin = Activator.CreateInstance(t);
                    var pros = t.GetProperties();
                    foreach (var pro in pros)
                    {
                        switch (pro.Name.ToString().ToUpper())
                        {
                            case "NAME":
                                // Name, GUID and Version call ToString on the property value, so a
                                // null value throws NullReferenceException. Description uses
                                // Convert.ToString, which returns an empty string for null. Icon
                                // uses as, so a non-Image value leaves it null.
                                res.Name = pro.GetValue(plugin, null).ToString();
                                break;
                            case "GUID":
                                res.GUID = pro.GetValue(plugin, null).ToString();
                                break;
                            case "DESCRIPTION":
                                res.Description = Convert.ToString(pro.GetValue(plugin, null));
                                break;
                            case "VERSION":
                                res.Version = pro.GetValue(plugin, null).ToString();
                                break;
                            case "ICON":
                                res.Icon = pro.GetValue(plugin, null) as System.Drawing.Image;
                                break;
                        }
                    }
                    return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the XML file, takes the first element named plugin anywhere in it, and matches
        /// that element's children by lower-cased name. classid fills CPath, softkey fills GUID,
        /// startexe fills PluginPath and explain fills Description. Unknown children are ignored,
        /// and a repeated child overwrites the earlier value.
        /// </summary>
        public static PluginObj GetObjByXmlInfo(string vpath)
        {
            var res = new PluginObj();
            StringBuilder sbInfo = new StringBuilder();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(vpath);
            foreach (XmlNode xx in xmlDoc.SelectNodes("//plugin")[0].ChildNodes)
            {
                if (xx.Name.ToLower() == "name") { res.Name = xx.InnerText; }
                if (xx.Name.ToLower() == "classname") { res.ClassName = xx.InnerText; }
                if (xx.Name.ToLower() == "classid") { res.CPath = xx.InnerText; }
                if (xx.Name.ToLower() == "version") { res.Version = xx.InnerText; }
                if (xx.Name.ToLower() == "softkey") { res.GUID = xx.InnerText; }
                if (xx.Name.ToLower() == "username") { res.UserName = xx.InnerText; }
                if (xx.Name.ToLower() == "userid") { res.UserId = xx.InnerText; }
                if (xx.Name.ToLower() == "startexe") { res.PluginPath = xx.InnerText; }
                // A missing or unparseable ismd value falls back to false.
                if (xx.Name.ToLower() == "ismd") { bool value = MdConvert.ToBoolean(xx.InnerText, false); res.isMD = value; }
                if (xx.Name.ToLower() == "explain") { res.Description = xx.InnerText; }
            }
            return res;
        }

        /// <summary>
        /// True only for an exact, case-sensitive match against the four hard-coded GUIDs. These
        /// are the same four that InitializeFixedPlugin creates.
        /// </summary>
        public static bool IsFixed(string guid)
        {
            List<string> g = new List<string>() { "0101", "0501", "0108", "0109"};
            if (g.FindIndex(x => { return x == guid; }) > -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a record through StartPlugin for each fixed GUID that has none yet, with version
        /// "1.0.0", the path plugin\&lt;guid&gt;\app.dll, and a name, description and bundled icon
        /// chosen by the switch. Existing records are left alone, so repeated calls add nothing.
        /// </summary>
        public static void InitializeFixedPlugin()
        {
            List<string> listGuid = new List<string>();
            listGuid.Add("0101");
            listGuid.Add("0108");
            listGuid.Add("0109");
            listGuid.Add("0501");
            // The try wraps the whole loop, so an exception on one GUID skips the remaining ones
            // and is swallowed without a trace.
            try
            {
                foreach (string guid in listGuid)
                {
                    if (GetPluginByGuid(guid) == null)
                    {
                        PluginObj obj = new PluginObj();
                        obj.Version = "1.0.0";
                        obj.PluginPath = "plugin\\" + guid + "\\app.dll";
                        switch (guid)
                        {
                            case "0101":
                                obj.Name = "国标件库";
                                obj.Description = "包含了机械设计手册中国标件部分的所有三维模型。";
                                obj.GUID = "0101";
                                obj.Icon = Galrarix.B.Data.Resources.tool_gbj;
                                break;
                            case "0501":
                                obj.Name = "属性填写";
                                obj.GUID = "0501";
                                obj.Description = "属性添加工具可以快捷方便的对零件进行名称，代号，规格，数量等的填写，也可以自定义属性。";
                                obj.Icon = Galrarix.B.Data.Resources.tool_sx;
                                break;
                            case "0108":
                                obj.Name = "在线配件";
                                obj.GUID = "0108";
                                obj.Description = "在线配件";
                                obj.Icon = Galrarix.B.Data.Resources.tool_zxpj;
                                break;
                            case "0109":
                                obj.GUID = "0109";
                                obj.Name = "离线配件";
                                obj.Description = "离线配件";
                                obj.Icon = Galrarix.B.Data.Resources.tool_lxpj;
                                break;
                        }
                        StartPlugin(obj);
                    }
                }
            }
            catch(Exception ex)
            {

            }
        }

        public static List<PluginObj> GetPluginByGroupID(int groupid)
        {
            return DB.Plugin.GetPluginByGroupID(groupid);
        }

        /// <summary>
        /// 检查插件在默认中存在不
        /// </summary>
        public static bool SetHasToolInDefaultGroup()
        {
            // Reads the sorted plugin list with the true argument. Non-fixed plugins whose
            // PGroupID is 0, or names a group that no longer exists, are moved into the default
            // group. Returns false when there is no default group or no plugins, and true
            // otherwise, even if nothing changed. Fixed plugins are never reassigned.
            List<PluginObj> list = DB.Plugin.GetSortAllPlugin(true);
            PluginGroupObj defalutGroupObj = PluginGroup.IsExistsDefalutGroup();
            if (defalutGroupObj == null)
            {
                return false;
            }
            if (list != null && list.Count > 0)
            {
                foreach(PluginObj pobj in list)
                {
                    if (MdConvert.ToInt32(pobj.PGroupID, 0) == 0 && !IsFixed(pobj.GUID))
                    {
                        pobj.PGroupID = defalutGroupObj.ID;
                        // UpdatePlugin also writes SortID, so the row keeps the SortID value it
                        // was read with.
                        UpdatePlugin(pobj);
                    }
                    else if (!PluginGroup.IsExistsByID(pobj.PGroupID) && !IsFixed(pobj.GUID))
                    {
                        pobj.PGroupID = defalutGroupObj.ID;
                        UpdatePlugin(pobj);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes only GroupID and SortID to the rows matching the GUID. Returns true when at least
        /// one row changed.
        /// </summary>
        public static bool UpdatePlugin(PluginObj obj)
        {
            DB.PluginDAL dal = new DB.PluginDAL();
            List<Galrarix.Data.Col> listCol = new List<Galrarix.Data.Col>();
            listCol.Add(new Galrarix.Data.Col("GroupID", obj.PGroupID));
            listCol.Add(new Galrarix.Data.Col("SortID", obj.SortID));
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
            searchs[0] = new Galrarix.Data.SearchParameter("GUID", obj.GUID);
            if (dal.Update(listCol, searchs) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes SoftID, PluginPath, CPath and Size to the rows matching the GUID. Size is the
        /// display string, so it may hold the placeholder text set by the server mappings.
        /// </summary>
        public static bool UpdatePluginInfo(PluginObj obj)
        {
            DB.PluginDAL dal = new DB.PluginDAL();
            List<Galrarix.Data.Col> listCol = new List<Galrarix.Data.Col>();
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
            searchs[0] = new Galrarix.Data.SearchParameter("GUID", obj.GUID);
            listCol.Add(new Galrarix.Data.Col("SoftID", obj.SoftID));
            listCol.Add(new Galrarix.Data.Col("PluginPath", obj.PluginPath));
            listCol.Add(new Galrarix.Data.Col("CPath", obj.CPath));
            listCol.Add(new Galrarix.Data.Col("Size", obj.Size));
            if (dal.Update(listCol, searchs) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the next free SortID in a group, the highest plus one. For example, rows 1, 2 and
        /// 5 give 6. An empty group gives 1, and a top value that cannot be converted counts as 0
        /// and also gives 1.
        /// </summary>
        public static int GetGroupMaxSortID(int groupid)
        {
            DB.PluginDAL dal = new DB.PluginDAL();
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
            searchs[0] = new Galrarix.Data.SearchParameter("GroupID", groupid);
            DataTable dt = dal.GetList("SortID desc", searchs).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return 1;
            }
            return MdConvert.ToInt32(dt.Rows[0]["SortID"], 0) + 1;
        }

        /// <summary>
        /// Returns 0 when no row has the GUID. If several rows match, the first one returned
        /// decides.
        /// </summary>
        public static int GetGroupIDByGuid(string guid)
        {
            DB.PluginDAL dal = new DB.PluginDAL();
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
            searchs[0] = new Galrarix.Data.SearchParameter("GUID", guid);
            DataTable dt = dal.GetList("", searchs).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return 0;
            }
            return MdConvert.ToInt32(dt.Rows[0]["GroupID"], 0);
        }

        /// <summary>
        /// 检测插件更新
        /// </summary>
        /// <returns></returns>
        public static List<PluginUpdateObj> CheckPluginUpdate()
        {
            // Sends every download-table row as its GUID and version and returns the server's
            // verdict per plugin. On a failed reply it returns an empty list, never null.
            List<PluginUpdateObj> list = new List<PluginUpdateObj>();
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginUpdate;
            StringBuilder builder = new StringBuilder();
            List<PluginObj> listLocalPlugin = PluginDown.GetDownList();
            foreach (PluginObj item in listLocalPlugin)
            {
                builder.Append("{");
                builder.Append(string.Format("\"SoftKey\":\"{0}\",", item.GUID));
                builder.Append(string.Format("\"Version\":\"{0}\"", item.Version));
                builder.Append("},");
            }
            if (listLocalPlugin.Count > 0)
            {
                // Drops the trailing comma. Two rows give
                // [{"SoftKey":"a","Version":"1"},{"SoftKey":"b","Version":"2"}], and no rows give
                // "[]".
                builder.Length -= 1;
            }
            String param = "[" + builder.ToString() + "]";
            JsonObj json = Net.WebAPI.Post(url, param);
            if (MdConvert.ToString(json.Get("State"), "") == "1")
            {
                System.Collections.ArrayList arrdata = (ArrayList)json.GetList()["Data"];
                for (int i = 0; i < arrdata.Count; i++)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)arrdata[i];
                    PluginUpdateObj obj = new PluginUpdateObj();
                    // A reply item without "ID" is recorded with ID "0".
                    if (item.ContainsKey("ID"))
                    {
                        obj.ID = MdConvert.ToString(item["ID"], "");
                    }
                    else
                    {
                        obj.ID = "0";
                    }
                    obj.SoftKey = MdConvert.ToString(item["SoftKey"], "");
                    obj.Version = MdConvert.ToString(item["Version"], "");
                    // Any non-zero IsUp means an update exists; a missing or unconvertible value
                    // counts as 0.
                    obj.IsUpdate = MdConvert.ToInt32(item["IsUp"], 0) == 0 ? false : true;
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// 分页获取打开的工具
        /// </summary>
        /// <param name="PageIndex"></param>
        /// <param name="PageCount"></param>
        /// <param name="total"></param>
        /// <param name="orderby"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public static List<PluginObj> GetPage(int PageIndex, int PageCount, ref int total, string orderby, List<Galrarix.Data.SearchParameter> search)
        {
            // total is reset to 0 before the DAL fills it through ref. A null search picks the
            // overload without filters. Rows are mapped by DB.Plugin.ConvertToList, not
            // PluginDown.ConvertToList.
            DB.PluginDAL dbase = new DB.PluginDAL();
            total = 0;
            DataSet ds = null;
            if (search == null)
            {
                ds = dbase.GetList(PageIndex, PageCount, orderby, ref total);
            }
            else
            {
                ds = dbase.GetList(PageIndex, PageCount, orderby, ref total, search.ToArray());
            }
            return DB.Plugin.ConvertToList(ds);
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="listsearch"></param>
        /// <returns></returns>
        public static List<PluginObj> GetSearch(List<Galrarix.Data.SearchParameter> listsearch, string orderby = "")
        {
            // With no order given, newest rows by ID come first.
            if (string.IsNullOrEmpty(orderby))
            {
                orderby = "ID desc";
            }
            DB.PluginDAL dbase = new DB.PluginDAL();
            return DB.Plugin.ConvertToList(dbase.GetList(orderby, listsearch));
        }

        /// <summary>
        /// 获得插件最新版本信息
        /// </summary>
        /// <returns></returns>
        public static PluginObj GetNewPluginInfo(string softid)
        {
            // Fetches one item by its server ID and maps it like the rows in GetPluginObjByClass,
            // including the swallowed icon failure and the size placeholder. Returns null on a
            // failed reply.
            PluginObj obj = new PluginObj();
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginInfo;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("id", softid);
            JsonObj jsonObj = Net.WebAPI.Get(url, param);
            if (jsonObj.Get("State") != "1")
            {
                return null;
            }
            Dictionary<string, object> data = (Dictionary<string, object>)jsonObj.GetList()["Data"];
            obj.GUID = data["SoftKey"].ToString();
            obj.SoftID = MdConvert.ToInt32(data["ID"], 0);
            obj.Description = data["Summary"].ToString();
            try
            {
                obj.Icon = AppUtility.GetImageByUrl(AppUtility.PicHttpServer() + "c29mdC9sb2dv_" + data["ID"].ToString() + ".png");
            }
            catch
            {
            }
            obj.Size = (MdConvert.ToDouble(data["SoftSize"], 0) == 0 ? "未知大小" : data["SoftSize"].ToString());
            obj.Name = data["SoftName"].ToString();
            obj.CPath = data["CPath"].ToString();
            obj.PluginPath = data["BaseFile"].ToString();
            obj.Version = data["Version"].ToString();
            obj.surl = AppUtility.DownHttpServer() + "c29mdC9kb3dubG9hZA==_" + obj.SoftID + ".mp";
            return obj;
        }

        /// <summary>
        /// A null or empty version is sent as "1.0.0". Returns the text "0" on a failed reply and a
        /// download address built from the server's "Data" value on success, so callers must check
        /// for "0".
        /// </summary>
        public static string GetPluginUrlBySoftKeyAndVer(string softkey, string ver)
        {
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginSoftID;
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("softKey", softkey);
            param.Add("version", MdConvert.ToString(ver, "") == "" ? "1.0.0" : ver);
            JsonObj jsonObj = Net.WebAPI.Get(url, param);
            if (MdConvert.ToString(jsonObj.Get("State"), "") != "1")
            {
                return "0";
            }
            return AppUtility.DownHttpServer() + "c29mdC9kb3dubG9hZA==_" + jsonObj.Get("Data") + ".mp";
        }


        /// <summary>
        /// Posts the same SoftKey and Version array as CheckPluginUpdate to a different endpoint.
        /// It then writes the returned SoftID and CPath into the download table through the
        /// overload below. A failed reply, or a missing "Data", leaves the table untouched and
        /// reports nothing.
        /// </summary>
        public static void UpdatePluginInfoPart()
        {
            List<PluginInfoPart> list = new List<PluginInfoPart>();
            string url = InterfaceUrl.IUrl + InterfaceUrl.IPluginInfoByKeyAndVer;
            StringBuilder builder = new StringBuilder();
            List<PluginObj> listLocalPlugin = PluginDown.GetDownList();
            foreach (PluginObj item in listLocalPlugin)
            {
                builder.Append("{");
                builder.Append(string.Format("\"SoftKey\":\"{0}\",", item.GUID));
                builder.Append(string.Format("\"Version\":\"{0}\"", item.Version));
                builder.Append("},");
            }
            if (listLocalPlugin.Count > 0)
            {
                builder.Length -= 1;
            }
            String param = "[" + builder.ToString() + "]";
            JsonObj json = Net.WebAPI.Post(url, param);
            if (MdConvert.ToString(json.Get("State"), "") == "1")
            {
                Dictionary<string, object> data = json.GetList();
                if (data != null)
                {
                    System.Collections.ArrayList arrdata = (ArrayList)data["Data"];
                    if (arrdata != null)
                    {
                        for (int i = 0; i < arrdata.Count; i++)
                        {
                            Dictionary<string, object> item = (Dictionary<string, object>)arrdata[i];
                            PluginInfoPart obj = new PluginInfoPart();
                            if (item.ContainsKey("ID"))
                            {
                                // A reply item without "ID" or "CPath" stores an empty string
                                // rather than leaving the field null.
                                obj.SoftID = MdConvert.ToString(item["ID"], "");
                            }
                            else
                            {
                                obj.SoftID = string.Empty;
                            }
                            if (item.ContainsKey("CPath"))
                            {
                                obj.CPath = MdConvert.ToString(item["CPath"], "");
                            }
                            else
                            {
                                obj.CPath = string.Empty;
                            }
                            obj.GUID = MdConvert.ToString(item["SoftKey"], "");
                            obj.Version = MdConvert.ToString(item["Version"], "");
                            list.Add(obj);
                        }
                        if (list != null)
                        {
                            foreach (var ll in list)
                            {
                                UpdatePluginInfoPart(ll);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Matches download-table rows on both GUID and Version, so a row whose local version
        /// differs from the server's reply is not touched. GUID and Version are written back
        /// unchanged alongside the new SoftID and CPath.
        /// </summary>
        public static bool UpdatePluginInfoPart(PluginInfoPart obj)
        {
            DB.PluginDownDAL dal = new DB.PluginDownDAL();
            List<Galrarix.Data.Col> listCol = new List<Galrarix.Data.Col>();
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[2];
            searchs[0] = new Galrarix.Data.SearchParameter("GUID", obj.GUID);
            searchs[1] = new Galrarix.Data.SearchParameter("Version", obj.Version);
            listCol.Add(new Galrarix.Data.Col("GUID", obj.GUID));
            listCol.Add(new Galrarix.Data.Col("Version", obj.Version));
            listCol.Add(new Galrarix.Data.Col("SoftID", obj.SoftID));
            listCol.Add(new Galrarix.Data.Col("CPath", obj.CPath));
            if (dal.Update(listCol, searchs) > 0)
            {
                return true;
            }
            return false;
        }

    }


    /// <summary>
    /// One node of the server's category tree after GetPluginClass has flattened it. Only SortID is
    /// converted; the other fields are kept as the strings received.
    /// </summary>
    public class PluginClass
    {
        public string ID { get; set; }
        public string PID { get; set; }
        public string CPath { get; set; }
        public string CName { get; set; }
        public int SortID { get; set; }
    }

    /// <summary>
    /// One entry of the CheckPluginUpdate reply. ID holds "0" when the server sent none.
    /// </summary>
    public class PluginUpdateObj
    {
        public string ID { get; set; }
        public string Version { get; set; }
        public string SoftKey { get; set; }
        public bool IsUpdate { get; set; }
    }

    /// <summary>
    /// The server's SoftID and CPath for one local GUID and Version pair, used only to update the
    /// download table.
    /// </summary>
    public class PluginInfoPart
    {
        public string GUID { get; set; }
        public string Version { get; set; }
        public string SoftID { get; set; }
        public string CPath { get; set; }
    }

    /// <summary>
    /// 插件对象
    /// </summary>
    public class PluginObj : Galrarix.BaseLeaf
    {
        /// <summary>
        /// The key that most lookups, updates and deletes match on. It is filled from SoftKey for
        /// server rows and from softkey for XML files.
        /// </summary>
        public string GUID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The server's numeric ID. The download address is built from it.
        /// </summary>
        public int SoftID { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Position within the plugin's group, shifted by the reordering methods.
        /// </summary>
        public int SortID { get; set; }
        /// <summary>
        /// 插件路径
        /// </summary>
        public string PluginPath { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public System.Drawing.Image Icon { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// 组id
        /// </summary>
        public int PGroupID { get; set; }

        /// <summary>
        /// Category path from the server, or the classid element when read from XML.
        /// </summary>
        public string CPath { get; set; }

        /// <summary>
        /// Raw server fields filled only by GetServerPlugin. Other server mappings put the download
        /// address into surl instead.
        /// </summary>
        public string sicon { get; set; }
        public string surl { get; set; }
        public int ssize { get; set; }
        /// <summary>
        /// Set only from the ismd element in GetObjByXmlInfo.
        /// </summary>
        public bool isMD { get; set; }

        /// <summary>
        /// These three are filled only from the XML description file.
        /// </summary>
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string ClassName { get; set; }

        /// <summary>
        /// Overrides the base class's display name with Name.
        /// </summary>
        public override string ViewName
        {
            get
            {
                return Name;
            }
        }


    }

    /// <summary>
    /// One page of server results; TotoalCount is the total across all pages, not the size of
    /// PuginList.
    /// </summary>
    public class PlugInPageReturnObj
    {
        public List<PluginObj> PuginList { get; set; }
        public int TotoalCount { get; set; }
    }

    /// <summary>
    /// 插件下载类
    /// </summary>
    public class PluginDown
    {
        /// <summary>
        /// Reads the download table, which is separate from the plugin table. A null search becomes
        /// an empty parameter array with a null order, so every row is returned.
        /// </summary>
        public static List<PluginObj> GetDownList(List<Galrarix.Data.SearchParameter> listsearch = null)
        {
            DB.PluginDownDAL dbase = new DB.PluginDownDAL();
            if (listsearch != null)
            {
                return ConvertToList(dbase.GetList("", listsearch).Tables[0]);
            }
            else
            {
                return ConvertToList(dbase.GetList(null, new Galrarix.Data.SearchParameter[0]).Tables[0]);
            }
        }

        /// <summary>
        /// 添加插件下载日志
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool AddDownLog(PluginObj obj)
        {
            // Upserts by GUID: inserts when no download row has the GUID and otherwise updates
            // every matching row with all columns. A null argument throws ArgumentException.
            DB.PluginDownDAL dbase = new DB.PluginDownDAL();
            if (obj == null)
            {
                throw new ArgumentException("添加参数有误!");
            }
            List<Galrarix.Data.Col> listCol = new List<Galrarix.Data.Col>();
            List<PluginObj> listPlugin = GetPluginByGUID(obj.GUID);
            listCol.Add(new Galrarix.Data.Col("Name", obj.Name));
            listCol.Add(new Galrarix.Data.Col("SoftID", obj.SoftID));
            listCol.Add(new Galrarix.Data.Col("GUID", obj.GUID));
            listCol.Add(new Galrarix.Data.Col("Description", obj.Description));
            listCol.Add(new Galrarix.Data.Col("Version", obj.Version));
            listCol.Add(new Galrarix.Data.Col("SortID", obj.SortID));
            listCol.Add(new Galrarix.Data.Col("PluginPath", obj.PluginPath));
            listCol.Add(new Galrarix.Data.Col("CPath", obj.CPath));
            // The icon is cast to Bitmap before conversion, so an Icon of another Image subtype
            // throws InvalidCastException.
            listCol.Add(new Galrarix.Data.Col("Icon", Galrarix.Drawing.ImageHelper.BitmapToByteArray((System.Drawing.Bitmap)obj.Icon)));
            listCol.Add(new Galrarix.Data.Col("Size", obj.Size));
            if (listPlugin == null || listPlugin.Count == 0)
            {
                int res = dbase.Add(listCol);
                return res > 0;
            }
            else
            {
                Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
                searchs[0] = new Galrarix.Data.SearchParameter("GUID", obj.GUID);
                int res = dbase.Update(listCol, searchs);
                return res > 0;
            }
        }

        /// <summary>
        /// True when at least one row with the GUID was deleted.
        /// </summary>
        public static bool DeleteDownLog(string guid)
        {
            DB.PluginDownDAL dbase = new DB.PluginDownDAL();
            Galrarix.Data.SearchParameter[] searchs = new Galrarix.Data.SearchParameter[1];
            searchs[0] = new Galrarix.Data.SearchParameter("GUID", guid);
            int res = dbase.Delete(searchs);
            return res > 0;
        }

        /// <summary>
        /// 通过guid获取插件
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static List<PluginObj> GetPluginByGUID(string guid)
        {
            // Returns an empty list, not null, when nothing matches.
            DB.PluginDownDAL dbase = new DB.PluginDownDAL();
            List<Galrarix.Data.SearchParameter> listsearch = new List<Galrarix.Data.SearchParameter>();
            listsearch.Add(new Galrarix.Data.SearchParameter("GUID", guid));
            DataSet ds = dbase.GetList("*", "", listsearch);
            return ConvertToList(ds.Tables[0]);
        }

        /// <summary>
        /// Maps each row to a PluginObj. A Size of 0, or one that cannot be converted, becomes the
        /// placeholder text; otherwise "MB" is appended, so 12.5 becomes "12.5MB". Both branches
        /// return the same list, which is empty for an empty table.
        /// </summary>
        public static List<PluginObj> ConvertToList(DataTable dt)
        {
            List<PluginObj> list = new List<PluginObj>();
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PluginObj obj = new PluginObj();
                    obj.ID = MdConvert.ToInt32(dt.Rows[i]["ID"], 0);
                    obj.Name = MdConvert.ToString(dt.Rows[i]["Name"], "");
                    obj.SoftID = MdConvert.ToInt32(dt.Rows[i]["SoftID"], 0);
                    obj.PluginPath = MdConvert.ToString(dt.Rows[i]["PluginPath"], "");
                    obj.Size = MdConvert.ToDouble(dt.Rows[i]["Size"], 0)
                        == 0 ? "未知大小" : dt.Rows[i]["Size"].ToString() + "MB";
                    obj.SortID = MdConvert.ToInt32(dt.Rows[i]["SortID"], 0);
                    obj.Version = MdConvert.ToString(dt.Rows[i]["Version"], "");
                    try
                    {
                        // The icon is copied into a new Bitmap because an Image from
                        // Image.FromStream needs its stream kept open. The copy lets both the
                        // image and the stream be released. Null bytes or unreadable image data
                        // are swallowed and leave Icon null.
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(dt.Rows[i]["icon"] as byte[]);
                        using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                        {
                            obj.Icon = new System.Drawing.Bitmap(img);
                        }
                        ms.Close();
                    }
                    catch (Exception ex)
                    {

                    }
                    obj.CPath = MdConvert.ToString(dt.Rows[i]["CPath"], "");
                    obj.Description = MdConvert.ToString(dt.Rows[i]["Description"], "");
                    obj.GUID = MdConvert.ToString(dt.Rows[i]["GUID"], "");
                    list.Add(obj);
                }
                return list;
            }
            else
            {
                return list;
            }
        }

    }
}
