/*
 * Manages the per-user settings row in md_userconfig, held in the data database, through one
 * shared UserConfigDAL. Add, Delete, Update and Query reject empty column or condition lists and
 * pass through to the DAL. The remaining helpers treat the table as a single row: they read it
 * with GetUserConfig, create it with IntialUserConfig, and change it with updates that match every
 * row whose ID is greater than 0. Success is reported as a positive affected count.
 */
using System;
using System.Collections.Generic;
using Galrarix.Data;
using System.Data;

namespace Galrarix.B.DB
{
    public static class UserConfig
    {
        /// <summary>
        /// Created once on first use of the class and shared by all calls.
        /// </summary>
        private static UserConfigDAL dal = new UserConfigDAL();

        public static int Add(List<Col> cols)
        {
            if (cols == null || cols.Count == 0)
            {
                throw new ArgumentException("参数有误!");
            }
            return dal.Add(cols);
        }

        public static int Delete(List<SearchParameter> list)
        {
            // A null or empty condition list throws, so Delete can never run without a condition.
            if (list == null || list.Count==0)
            {
                if (list == null || list.Count == 0)
                {
                    throw new ArgumentException("参数有误!");
                }
            }
            return dal.Delete(list);
        }

        public static int Update(Col[] col, params SearchParameter[] search)
        {
            if (col == null || col.Length==0)
            {
                throw new ArgumentException("参数有误!");
            }
            if (search == null || search.Length==0)
            {
                throw new ArgumentException("参数有误!");
            }

            return dal.Update(col, search);
        }

        public static DataSet Query(string fields, string orderby, List<SearchParameter> list)
        {
            if (string.IsNullOrEmpty(fields))
            {
                fields = "*";
            }
            if (list == null || list.Count==0)
            {
                throw new ArgumentException("参数有误!");
            }
            return dal.GetList(fields, orderby, list);
        }

        /// <summary>
        /// Maps only the first row of the first table to UserSysConfigObj, returning null when it
        /// has no rows; the DataSet itself must not be null.
        /// </summary>
        public static UserSysConfigObj ConvertToModel(DataSet ds)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                var dt = ds.Tables[0];
                var model = new UserSysConfigObj();
                model.ID = (int)MdConvert.ToInt32(dt.Rows[0]["ID"], 0);
                model.TopMost = (int)MdConvert.ToInt32(dt.Rows[0]["TopMost"], 0);
                model.DesktopDock = (int)MdConvert.ToInt32(dt.Rows[0]["DesktopDock"], 0);
                model.CloseType = (int)MdConvert.ToInt32(dt.Rows[0]["CloseType"], 0);
                model.ChatMerge = (int)MdConvert.ToInt32(dt.Rows[0]["ChatMerge"], 0);
                model.Blink = (int)MdConvert.ToInt32(dt.Rows[0]["Blink"], 0);
                model.Popup = (int)MdConvert.ToInt32(dt.Rows[0]["Popup"], 0);
                model.Shake = (int)MdConvert.ToInt32(dt.Rows[0]["Shake"], 0);
                model.EnabledLock = (int)MdConvert.ToInt32(dt.Rows[0]["EnabledLock"], 0);
                model.LockType = (int)MdConvert.ToInt32(dt.Rows[0]["LockType"], 0);
                model.Voice = (int)MdConvert.ToInt32(dt.Rows[0]["Voice"], 0);
                model.LockPassWord = dt.Rows[0]["LockPassWord"].ToString();
                model.IsRememberPass = (int)MdConvert.ToInt32(dt.Rows[0]["IsRememberPass"], 0);
                model.PassWord = MdConvert.ToString(dt.Rows[0]["PassWord"], "");
                model.FontConfig = MdConvert.ToString(dt.Rows[0]["FontConfig"], "");

                return model;
            }
            else
            {
                return null;
            }
        }

        public static UserSysConfigObj GetUserConfig()
        {
            var list = new List<SearchParameter>();
            list.Add(new SearchParameter("ID", 0, OperateChar.大于));
            return ConvertToModel(Query("*", "", list));
        }

        /// <summary>
        /// Inserts a default row with Popup and EnabledLock set to 1 and the other listed switches
        /// set to 0, then reads it back; null means the insert affected no row. It inserts without
        /// checking for an existing row, so call it only when GetUserConfig returns null.
        /// </summary>
        public static UserSysConfigObj IntialUserConfig()
        {
            var cols = new List<Col>();
            cols.Add(new Col("TopMost", 0));
            cols.Add(new Col("DesktopDock", 0));
            cols.Add(new Col("CloseType", 0));
            cols.Add(new Col("ChatMerge", 0));
            cols.Add(new Col("Blink", 0));
            cols.Add(new Col("Popup", 1));
            cols.Add(new Col("Shake", 0));
            cols.Add(new Col("EnabledLock", 1));
            cols.Add(new Col("LockType", 0));
            cols.Add(new Col("Voice", 0));
            if (Add(cols) > 0)
            {
                return GetUserConfig();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the given columns to every row with ID greater than 0. An empty cols array
        /// throws in Update, and false means no row matched.
        /// </summary>
        public static bool UpdateUserConfig(Col[] cols)
        {
            var search = new SearchParameter[]
            { 
                new SearchParameter("ID",0,OperateChar.大于)
            };
            if(Update(cols,search) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets Blink on the settings row. Returns false when no row exists to update, since
        /// nothing is inserted here.
        /// </summary>
        public static bool SetBlink(int action) 
        {
            var list = new List<Col>();
            list.Add(new Col("Blink", action));
            var search = new SearchParameter[]
            { 
                new SearchParameter("ID",0,OperateChar.大于)
            };
            if (Update(list.ToArray(), search) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as SetBlink, but for the Voice column.
        /// </summary>
        public static bool SetVoice(int action)
        {
            var list = new List<Col>();
            list.Add(new Col("Voice", action));
            var search = new SearchParameter[]
            { 
                new SearchParameter("ID",0,OperateChar.大于)
            };
            if (Update(list.ToArray(), search) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing and returns false when no settings row exists. Otherwise it stores the
        /// userid argument in IsRememberPass and password in PassWord.
        /// </summary>
        public static bool SetRememberPass(int userid,string password)
        {
            if (GetUserConfig() != null)
            {
                var list = new List<Col>();
                list.Add(new Col("IsRememberPass", userid));
                list.Add(new Col("PassWord", password));
                var search = new SearchParameter[]
                { 
                    new SearchParameter("ID",0,OperateChar.大于)
                };
                if (Update(list.ToArray(), search) > 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true with the stored PassWord only when a row exists and its IsRememberPass is
        /// 0; otherwise returns false with password left empty.
        /// </summary>
        public static bool IsRememberPass(out string password)
        {
            password = "";
            var obj = GetUserConfig();
            if (obj != null)
            {
                if (obj.IsRememberPass == 0)
                {
                    password = obj.PassWord;
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
