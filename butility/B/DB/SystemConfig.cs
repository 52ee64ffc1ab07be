/*
 * Reads and writes the application-wide settings row in md_systemconfig through one shared
 * SystemConfigDAL. The CRUD methods reject empty column or condition lists. The helpers treat the
 * table as holding one row, selecting with ID greater than 0 and reading only the first row
 * returned.
 */
using System;
using System.Collections.Generic;
using Galrarix.Data;
using System.Data;

namespace Galrarix.B.DB
{
    public static class SystemConfig
    {
        /// <summary>
        /// Created once when the class is first used and shared by every call.
        /// </summary>
        private static SystemConfigDAL dal = new SystemConfigDAL();

        public static int Add(List<Col> cols)
        {
            if (cols == null || cols.Count ==0)
            {
                throw new ArgumentException("添加参数有误!");
            }

            return dal.Add(cols);
        }

        /// <summary>
        /// Takes its new values as a List, whereas the Update methods of Plugin and UserConfig take
        /// an array.
        /// </summary>
        public static int Update(List<Col> list, params SearchParameter[] searchs)
        {
            if (list == null || list.Count==0)
            {
                throw new ArgumentException("参数有误!");
            }

            if (searchs == null || searchs.Length==0)
            {
                throw new ArgumentException("查询条件不能为空!");
            }
            return dal.Update(list, searchs);
        }

        public static DataSet Query(string fields, string order, List<SearchParameter> list)
        {
            if (string.IsNullOrEmpty(fields))
            {
                fields = "*";
            }

            if (list == null || list.Count==0)
            {
                throw new ArgumentException("查询参数有误!");
            }

            return dal.GetList(fields, order, list);
        }

        public static int Delete(List<SearchParameter> list)
        { 
            if (list == null || list.Count==0)
            {
                throw new ArgumentException("查询参数有误!");
            }

            return dal.Delete(list);
        }

        /// <summary>
        /// Maps the first row to SystemConfigObj, or returns null for a null or empty table.
        /// AutoLogin is the only field read with 1 rather than 0 as MdConvert's second argument.
        /// </summary>
        public static SystemConfigObj ConvertToModel(DataTable dt)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                var model = new SystemConfigObj();
                model.ID = (int)MdConvert.ToInt32(dt.Rows[0]["ID"], 0);
                model.AutoLogin = (int)MdConvert.ToInt32(dt.Rows[0]["AutoLogin"], 1);
                model.AutoRun = (int)MdConvert.ToInt32(dt.Rows[0]["AutoRun"], 0);
                model.ProxyAddress = dt.Rows[0]["ProxyAddress"].ToString();
                model.ProxyPort = (int)MdConvert.ToInt32(dt.Rows[0]["ProxyPort"], 0);
                model.ProxyUser = dt.Rows[0]["ProxyUser"].ToString();
                model.ProxyPass = dt.Rows[0]["ProxyPass"].ToString();
                model.HttpAddress = dt.Rows[0]["HttpAddress"].ToString();
                model.HttpPort = (int)MdConvert.ToInt32(dt.Rows[0]["HttpPort"], 0);
                model.HttpUser = dt.Rows[0]["HttpUser"].ToString();
                model.HttpPass = dt.Rows[0]["HttpPass"].ToString();
                model.StartProxy = (int)MdConvert.ToInt32(dt.Rows[0]["StartProxy"], 0);
                model.StartHttp = (int)MdConvert.ToInt32(dt.Rows[0]["StartHttp"], 0);

                model.DbVersion = dt.Rows[0]["DbVersion"] == null ? "" : dt.Rows[0]["DbVersion"].ToString();

                return model;
            }
            else
            {
                return null;
            }
        }

        //默认设置信息
        public static SystemConfigObj GetSysSet()
        {
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("ID", 0, OperateChar.大于));
            // The ID greater than 0 condition selects every row, because Query refuses an empty
            // condition list; the result is null when the table is empty.
            return ConvertToModel(Query("*", "", list).Tables[0]);
        }

        /// <summary>
        /// Writes AutoLogin into every existing row, or inserts a row holding only AutoLogin when
        /// none exists. Returns the affected count from either path.
        /// </summary>
        public static int SetAutoLogin(int type)
        {
            var list = new List<Col>();
            list.Add(new Col("AutoLogin", type));
            if (GetSysSet() != null)
            {
                var search = new SearchParameter[]
                { 
                    new SearchParameter("ID",0,OperateChar.大于)
                };
                return Update(list, search);
            }
            else
            {
                return Add(list);
            }

        }

        /// <summary>
        /// True only when a settings row exists and its AutoLogin is 0; any other value, or no row
        /// at all, gives false.
        /// </summary>
        public static bool IsAutoLogin()
        {
            var obj = GetSysSet();
            if (obj != null)
            {
                if (obj.AutoLogin==0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

    }
}
