/*
 * Logs a user in against the web API and keeps a table of users who have signed in, reached
 * through LoginedUserDAL. DoLogin turns each returned account into a UserObj, stores the raw
 * record in UserConfig and the object in UserObjCache, and reports failure by throwing instead of
 * returning. The table helpers read, delete and upsert rows keyed by UserID, with Save trying an
 * update before an insert. GetLoggedType sorts a typed login name into a numeric code that
 * GetLoggedTextUserName maps back to the field to display.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using Galrarix;
using Galrarix.B.DB;
using Galrarix.Net;
using Galrarix.Data;

#endregion

namespace Galrarix.B
{
    public class LoggedUser
    {
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static List<UserObj> DoLogin(string username, string password)
        {
            List<UserObj> users = new List<UserObj>();

            string url = InterfaceUrl.IUrl + InterfaceUrl.ILogin;

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("username", username);
            para.Add("pwd", password);

            JsonObj result = WebAPI.Post(url, para);

            // An empty response means the request failed and raises ExceptionNet; a response whose
            // State is not "1" falls through to ExceptionUser with the server's Message.
            if (result.GetList().Count == 0)
            {
                throw new ExceptionNet("访问网络失败！");
            }

            //正常时返回且用户信息存在
            if (result.Get("State").ToString2() == "1")
            {
                // One login can return several accounts, and each becomes its own UserObj.
                JsonObj[] dataArr = result.GetList("Data");
                foreach (var value in dataArr)
                {
                    UserObj user = new UserObj();

                    // A PwdState of "2" marks the account as an old user; any other value does
                    // not.
                    if (value.Get("PwdState").ToString2() == "2")
                    {
                        user.IsOldUser = true;
                    }
                    else
                    {
                        user.IsOldUser = false;
                    }

                    user.UUID = value.Get("UUID");
                    user.ID = value.Get("UserID").ToInt();
                    user.CompID = value.Get("CompID").ToInt();
                    // Company users get a combined login name, for example Melvaria "1001" with CompMelvaria
                    // "88886666" gives "1001@88886666"; users with no company keep their own Melvaria.
                    user.MelvariaNumber = (user.CompID > 0) ? value.Get("Melvaria") + "@" + value.Get("CompMelvaria") : value.Get("Melvaria");
                    user.CompanyName = value.Get("CompName");
                    user.NickName = value.Get("UserName");
                    user.RealName = value.Get("RealName");
                    user.Signature = value.Get("Signature");
                    user.Duty = "";
                    user.Phone = value.Get("Phone");
                    user.Tel = value.Get("Tel");
                    user.Email = value.Get("Email");
                    user.UserAuth = value.Get("UserAuth");
                    // IsLimit and NeedReg are false only for the exact string "0"; every other
                    // value sets them true.
                    user.IsLimit = (value.Get("State").ToString2() == "0") ? false : true;
                    user.NeedReg = (value.Get("NeedReg").ToString2() == "0") ? false : true;

                    users.Add(user);

                    // The raw JSON record is kept under the user ID in UserConfig alongside the
                    // parsed object in the cache.
                    UserConfig.AddData(user.ID, value);

                    //将数据存储于本地缓存
                    Galrarix.B.Cache.UserObjCache.Add(user);
                }

                return users;
            }

            throw new ExceptionUser(result.Get("Message"));
        }

        /// <summary>
        /// Maps DataTable rows to UserObj and returns an empty list for an empty table; unlike
        /// GetList it also reads UserType and uses ToString2 for the names.
        /// </summary>
        public static List<UserObj> ConvertToList(DataTable dt)
        {
            List<UserObj> users = new List<UserObj>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    UserObj obj = new UserObj();
                    obj.ID = dr["UserID"].ToInt();
                    obj.CompID = dr["CompID"].ToInt();
                    obj.UserType = dr["UserType"].ToInt();
                    obj.NickName = dr["NickName"].ToString2();
                    obj.MelvariaNumber = dr["Melvaria"].ToString2();
                    obj.LoginType = dr["LoginType"].ToInt();
                    obj.Email = dr["Email"].ToString2();
                    obj.Phone = dr["Phone"].ToString2();

                    users.Add(obj);
                }

                return users;
            }
            return users;
        }

        /// <summary>
        /// 获取登录过的用户列表
        /// </summary>
        /// <returns></returns>
        public static List<UserObj> GetList()
        {
            // Rows are ordered by UpdateTime descending, which SaveLoginInfo stamps with the
            // current time, so the most recently saved login comes first.
            DataSet ds = new LoginedUserDAL().GetList("UpdateTime desc");
            List<UserObj> users = new List<UserObj>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                UserObj obj = new UserObj();
                obj.ID = dr["UserID"].ToInt();
                obj.CompID = dr["CompID"].ToInt();
                obj.NickName = dr["NickName"].ToString();
                obj.MelvariaNumber = dr["Melvaria"].ToString();
                obj.LoginType = dr["LoginType"].ToInt();
                obj.Phone = dr["Phone"].ToString2();
                obj.Email = dr["Email"].ToString2();

                users.Add(obj);
            }
            return users;
        }

        /// <summary>
        /// 删除登录用户
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static bool DeleteFromLocal(int userId)
        {
            SearchParameter sp = new SearchParameter("UserID", userId);

            LoginedUserDAL dal = new LoginedUserDAL();
            // True only when at least one row was removed; an unknown ID gives false.
            return (dal.Delete(sp) > 0);
        }

        /// <summary>
        /// 获取本用户最后存储的个人库位置
        /// </summary>
        /// <returns></returns>
        public static string GetPrivatePath()
        {
            // A zero or negative LoginUserID is looked up as 0.
            int userId = (UserConfig.LoginUserID > 0) ? UserConfig.LoginUserID : 0;
            SearchParameter sp = new SearchParameter("UserID", userId);
            DataSet ds = new LoginedUserDAL().GetList("DataPath", "", sp);
            // Only the first matching row's DataPath is used; no row gives an empty string.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["DataPath"].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 保存指定用户的个性化库路径信息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool SavePrivatePath(string path)
        {
            List<Col> cols = new List<Col>();
            cols.Add(new Col("DataPath", path));

            // Goes through Save, so a user without a row yet gets a new row holding only UserID
            // and DataPath.
            return Save(UserConfig.LoginUserID, cols);
        }

        /// <summary>
        /// Records the account's display fields and login type under its UserID so GetList and
        /// GetLoggedTextUserName can show it later.
        /// </summary>
        public static bool SaveLoginInfo(UserObj obj)
        {
            List<Col> cols = new List<Col>();
            cols.Add(new Col("CompID", obj.CompID));
            cols.Add(new Col("NickName", obj.NickName));
            cols.Add(new Col("Melvaria", obj.MelvariaNumber));
            cols.Add(new Col("UpdateTime", DateTime.Now));
            cols.Add(new Col("LoginType", obj.LoginType));
            cols.Add(new Col("Phone", obj.Phone));
            cols.Add(new Col("Email", obj.Email));

            return Save(obj.ID, cols);
        }

        /// <summary>
        /// 保存用户登录信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        private static bool Save(int userId, List<Col> cols)
        {
            // Upsert: update the row matching UserID and return true if any row changed, otherwise
            // insert. For the insert a UserID column is appended unless one is already present in
            // any letter case, so the list the caller passed in is modified.
            SearchParameter sp = new SearchParameter("UserID", userId);

            LoginedUserDAL dal = new LoginedUserDAL();
            if (dal.Update(cols, sp) > 0)
            {
                return true;
            }

            //如果数据库中不存在当前登录用户的信息则在数据库中新增记录
            if (!cols.Exists(x => "UserID".Equals(x.Name, StringComparison.OrdinalIgnoreCase)))
            {
                cols.Add(new Col("UserID", userId));
            }
            return (dal.Add(cols) > 0);
        }

        /// <summary>
        /// 查询用户登录信息
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static UserObj GetUserLoggedInfo(int userid)
        {
            SearchParameter sp = new SearchParameter("UserID", userid);
            LoginedUserDAL dal = new LoginedUserDAL();

            // If several rows match, only the first is returned; none gives null.
            List<UserObj> objs = ConvertToList(dal.GetList(string.Empty, sp).Tables[0]);
            if (objs.Count > 0)
            {
                return objs[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取登录名类型 用于判定登录方式
        /// </summary>
        /// <param name="username"></param>
        public static int GetLoggedType(string username)
        {
            //判断是不是邮箱用先 是就返回3
            if (username.Contains("@"))
            {
                string[] tmp = username.Split('@');
                long comMelvaria = 0;
                //如果转换成企业库时不成功，则就返回普通邮箱，否则就是企业邮箱
                if (!long.TryParse(tmp[1], out comMelvaria))
                    return 3;
                else
                    return 1;//企业邮箱返回1
            }
            else//不是邮箱是  继续判断
            {
                // Numeric names are sorted by digit count: "13800001111" has 11 digits and gives
                // 2, "12345678" gives 1, and "123" or a 12-digit number gives 4.
                long melvaria = 0;
                //如果能成功转换成指定类型，则不是昵称
                if (long.TryParse(username, out melvaria))
                {
                    // The length is measured on the parsed number, so leading zeros are dropped:
                    // "0012345678" becomes an 8-digit value and counts as an MELVARIA.
                    if (melvaria.ToString2().Length == 11)
                    {
                        //如果是手机号
                        return 2;
                    }
                    else if (melvaria.ToString2().Length >= 8 && melvaria.ToString2().Length <= 10)
                    {
                        //如果是企业MDT
                        return 1;
                    }
                    else
                    {
                        //否则，返回昵称
                        return 4;
                    }
                }
                else
                {
                    //否则，返回昵称
                    return 4;
                }
            }
        }

        /// <summary>
        /// Shows the login name in the form matching the stored LoginType, so a type of 2 shows
        /// Phone and 3 shows Email.
        /// </summary>
        public static string GetLoggedTextUserName(UserObj obj)
        {
            switch (obj.LoginType)
            {
                // Types 0 and 1 and any unknown type all show MelvariaNumber; this mapping matches the
                // codes returned by GetLoggedType.
                case 0:
                    return obj.MelvariaNumber;
                case 1:
                    return obj.MelvariaNumber;
                case 2:
                    return obj.Phone;
                case 3:
                    return obj.Email;
                case 4:
                    return obj.NickName;
                default:
                    return obj.MelvariaNumber;
            }
        }
    }
}
