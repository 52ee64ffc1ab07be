/*
 * Fetches user and organisation data from the web API and turns each JSON dictionary into UserObj
 * instances kept in Cache.UserObjCache, so later lookups for the same ID can refresh and reuse the
 * cached object. Each call treats a response "State" of "1" as success, and write operations
 * report the server's "Message" through an out error string on failure. Objects carry a DataLevel:
 * the Level1 fill sets the list fields, the Level2 fill adds address, sex and phone details, and
 * GetInfo fetches again only when the cached level is too low. The friend and organisation lists
 * are also held in static fields until a reload is requested. UserObj works out its display name,
 * group and icon from its own fields plus static state in UserObj and UserConfig.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Galrarix.B
{
    public class User
    {
        public static List<UserObj> listrepeatuser = new List<UserObj>();
        /// <summary>
        /// Last organisation list loaded by GetCompanyOrgUserList, shared by all callers in the
        /// process until a reload replaces it.
        /// </summary>
        private static  List<BaseLeaf> CompanyOrgUserList { get; set; }
        /// <summary>
        /// Last contact list loaded by GetFriendList, shared the same way and replaced only by a
        /// successful reload.
        /// </summary>
        private static List<BaseLeaf> FriendList { get; set; }

        /// <summary>
        /// 获取运维人员
        /// </summary>
        /// <returns></returns>
        private static List<BaseLeaf> MdServiceMan { get; set; }

        public static List<BaseLeaf> GetMdServiceMan()
        { 
            return null;
        }

        /// <summary>
        /// 获取当前登录人的个人联系人列表
        /// </summary>
        public static List<BaseLeaf> GetFriendList(bool reload=false)
        {
            // Without reload a loaded list is returned as it is, even if the server has changed
            // since; the request runs on the first call or when reload is true.
            if (reload == false)
            {
                if (FriendList != null)
                {
                    return FriendList;
                }
            }
            // The query string carries the logged-in user and company IDs from UserConfig.
            Galrarix.JsonObj jsonData = Galrarix.Net.WebAPI.Get(InterfaceUrl.GetApiUrl(InterfaceUrl.ICompResources, ("userid=" + UserConfig.LoginUserID + "&compid=" + UserConfig.LoginCompanyID+"&isTransfo=false")));
            if (MdConvert.ToString(jsonData.Get("State"), "") == "1")
            {
                // On State "1" with no users array the method returns null and keeps the previous
                // FriendList; on any other State it returns a new empty list that is not stored,
                // so the next call asks the server again.
                if (jsonData.GetList("users") != null)
                {
                    FriendList = new List<BaseLeaf>();
                    Galrarix.JsonObj[] jsons2 = jsonData.GetList("users");
                    for (int i = 0; i < jsons2.Length; i++)
                    {
                        Galrarix.B.UserObj obj = new UserObj();
                        // Each user is filled at Level1 and added to the shared cache so later
                        // GetInfo calls can find it by ID.
                        InitializationObjLevel1(jsons2[i].GetList(), obj);
                        FriendList.Add(obj);
                        Cache.UserObjCache.Add(obj);
                    }
                    return FriendList;
                }
                return null;
            }
            else
            {
                return new List<BaseLeaf>();
            }
        }

        /// <summary>
        /// 获取当前登录人所处公司的组织结构
        /// </summary>
        public static List<BaseLeaf> GetCompanyOrgUserList(bool reload = false)
        {
            if (reload == false)
            {
                if (CompanyOrgUserList != null)
                {
                    return CompanyOrgUserList;
                }
            }

            Galrarix.JsonObj jsonData = Galrarix.Net.WebAPI.Get(InterfaceUrl.GetApiUrl(InterfaceUrl.IComOrgUser, "id=" + UserConfig.LoginCompanyID + "&UserId=" +UserConfig.LoginUserID+"&isTransfo=false"));
            // A failed request returns null and leaves any earlier CompanyOrgUserList in place; a
            // successful one replaces the list completely.
            if (MdConvert.ToString(jsonData.Get("State"), "") != "1")
            {
                return null;
            }
            Galrarix.JsonObj[] mains = jsonData.GetList("Data");
            CompanyOrgUserList = new List<BaseLeaf>(mains.Length);
            foreach (var single in mains)
            {
                // Passing true makes IconPath return the packaged default logo instead of a
                // per-user path.
                Galrarix.B.UserObj obj = new UserObj(true);
                InitializationObjLevel1(single.GetList(), obj);
                CompanyOrgUserList.Add(obj);
                Cache.UserObjCache.Add(obj);
            }
            return CompanyOrgUserList;
        }

        /// <summary>
        /// 获取登录用户所处的公司成员列表
        /// </summary>
        /// <returns></returns>
        public static List<BaseLeaf> GetCompanyUserList()
        {
            List<BaseLeaf> list = new List<BaseLeaf>();

            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("id", UserConfig.LoginCompanyID.ToString());
            dicCol.Add("UserId", UserConfig.LoginUserID.ToString());
            dicCol.Add("isTransfo", "false");

            // Unlike GetCompanyOrgUserList, this builds a new list on every call and stores
            // nothing; an empty response or a State other than "1" gives an empty list rather than
            // null.
            Dictionary<string, object> dic = Net.WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IComOrgUser,dicCol).GetList();
            if (dic.Count > 0 && MdConvert.ToString(dic["State"], "") == "1")
            {
                ArrayList datas = (ArrayList)dic["Data"];
                for (int i = 0; i < datas.Count; i++)
                {
                    Dictionary<string, object> tempDic = (Dictionary<string, object>)datas[i];
                    int userId = MdConvert.ToInt32(tempDic["ID"], 0);
                    // A cached user is updated in place, so every holder of that object sees the
                    // new fields. A new user goes through the one-argument
                    // InitializationObjLevel1, which itself puts the object in the cache and marks
                    // it Level1.
                    if (Cache.UserObjCache.IsExistKey(userId))
                    {
                       UserObj tepMe= Cache.UserObjCache.GetUserObj(userId);
                       InitializationObjLevel1(tempDic, tepMe);
                       list.Add(tepMe);
                    }
                    else
                    {
                        UserObj user = InitializationObjLevel1(tempDic);
                        list.Add(user);
                        Cache.UserObjCache.Add(user);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取指定公司当前登录用户能够看到的成员列表
        /// </summary>
        /// <returns></returns>
        public static List<BaseLeaf> GetCompanyPublicUserList(int compid)
        {
            List<BaseLeaf> list = new List<BaseLeaf>();
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("id", compid.ToString());
            dicCol.Add("userid", UserConfig.LoginUserID.ToString());
            // compid is both formatted into the URL template and sent as the id parameter.
            Dictionary<string, object> dic = Net.WebAPI.Get(string.Format(InterfaceUrl.IUrl + InterfaceUrl.IPublicCompUser, compid.ToString()), dicCol).GetList();
            if (dic.Count > 0 && MdConvert.ToString(dic["State"], "") == "1")
            {
                ArrayList datas = (ArrayList)dic["Data"];
                for (int i = 0; i < datas.Count; i++)
                {
                    Dictionary<string, object> tempDic = (Dictionary<string, object>)datas[i];
                    int userId = MdConvert.ToInt32(tempDic["ID"], 0);
                    // Same in-place refresh of cached objects and cache insertion for new ones as
                    // in GetCompanyUserList.
                    if (Cache.UserObjCache.IsExistKey(userId))
                    {
                       UserObj tepMe= Cache.UserObjCache.GetUserObj(userId);
                       InitializationObjLevel1(tempDic, tepMe);
                       list.Add(tepMe);
                    }
                    else
                    {
                        UserObj user = InitializationObjLevel1(tempDic);
                        list.Add(user);
                        Cache.UserObjCache.Add(user);
                    }
                }
            }
            return list;
        }

        public static bool AddOrgMember(
                        int orgid,
                        string melvaria,
                        string realname,
                        string sex,
                        string email,
                        string duty,
                        string phone,
                        string tel,
                        bool ispublick,
                        string publicname,
                        out UserObj user,
                        out string error)
        {
            // Both out parameters are set before the request so they are defined on every path;
            // error keeps the success text only when State is "1".
            user = null;
            error = "添加成功";
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("OrgID", orgid.ToString());
            dicCol.Add("Melvaria", melvaria);
            dicCol.Add("RealName", realname);
            dicCol.Add("Sex", sex);
            dicCol.Add("Email", email);
            dicCol.Add("Tel", tel);
            dicCol.Add("Phone", phone);
            dicCol.Add("Duty", duty);
            dicCol.Add("PublicState", ispublick ? "1" : "0");
            dicCol.Add("PublicName", publicname);

            Galrarix.JsonObj jsonData = Net.WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IAddCompUser + "?compid=" + UserConfig.LoginCompanyID, dicCol);
            if (MdConvert.ToString(jsonData.Get("State"), "") == "1")
            {
                // The server's Data holds the new user's ID, and GetInfo at Level2 then loads the
                // full record and caches it.
                user = GetInfo(MdConvert.ToInt32( jsonData.Get("Data"),0), DataLevel.Level2);
                return true;
            }
            else
            {
                error = MdConvert.ToString(jsonData.Get("Message"), "");
                return false;
            }
        }

        public static bool MoveOrgMember(int userid, int orgid, out string error)
        {
            error = "移动成功";
            string apiUrl = InterfaceUrl.IUrl + InterfaceUrl.IChangeOrg;
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("orgid", orgid.ToString());
            // The user ID goes in the query string and the target organisation in the posted form.
            Galrarix.JsonObj jsonData = Net.WebAPI.Post(apiUrl + "?id=" + userid, dicCol);
            if (MdConvert.ToString(jsonData.Get("State"), "") == "1")
            {
                return true;
            }
            else
            {
                error = MdConvert.ToString(jsonData.Get("Message"), "");
                return false;
            }
        }

        public static bool DeleteOrgMember(int userid,out string error)
        {
            error = "删除成功";
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            Galrarix.JsonObj jsonData = Net.WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IDeleteUser + "?id=" + userid, dicCol);
            if (MdConvert.ToString(jsonData.Get("State"), "") == "1")
            {
                // Only a confirmed deletion drops the user from the shared cache; on failure the
                // cached object stays.
                Cache.UserObjCache.RemoveUserObj(userid);
                return true;
            }
            else
            {
                error = MdConvert.ToString(jsonData.Get("Message"), "");
                return false;
            }
        }

        public static bool EditOrgMember(int userid,
                        string email,
                        string sex,
                        string realname,
                        string duty,
                        string phone,
                        string tel,
                        int orgid,
                        bool ispublick,
                        string publicname,
                        out string error)
        {
            string api = InterfaceUrl.IUrl + InterfaceUrl.ISaveOrgUserInfo + "?id=" + userid;
            // The move to orgid is sent first as its own request, and error is then overwritten,
            // so the return value and message come only from the save request below.
            MoveOrgMember(userid, orgid, out error);
            error = "保存成功";
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("Email", email);
            dicCol.Add("Sex", sex);
            dicCol.Add("RealName", realname);
            dicCol.Add("Phone", phone);
            dicCol.Add("Tel", tel);
            dicCol.Add("Duty", duty);
            dicCol.Add("PublicState", ispublick ? "1":"0");
            dicCol.Add("PublicName", publicname);

            Galrarix.JsonObj jsonData = Net.WebAPI.Post(api, dicCol);
            if (MdConvert.ToString(jsonData.Get("State"), "") == "1")
            {
                return true;
            }
            else
            {
                error = MdConvert.ToString(jsonData.Get("Message"), "");
                return false;
            }
        }

        public static List<BaseLeaf> GetRecentLinkUserList()
        {
            return null;
        }

        public static UserObj GetInfo(int id, DataLevel level = DataLevel.Level1,bool ischange=false)
        {
            UserObj userObj = null;
            // With ischange a cached user is fetched again into a new object and stored under the
            // same ID; the next line then reads back whatever the cache holds for that ID.
            if (Cache.UserObjCache.IsExistKey(id))
            {
                if (ischange)
                {
                    userObj = new UserObj();
                    GetInfoLevel2(id, userObj);
                    Cache.UserObjCache.AddUserObj(id, userObj);
                }
                userObj = Cache.UserObjCache.GetUserObj(id);
                //如果当前缓存中的信息满足不了需求则去服务器要取
                if (userObj.Level < level)
                {
                    // Only Level2 can be fetched here, and the comparison relies on DataLevel
                    // ordering Level1 below Level2; the cached object is filled in place.
                    if (level == DataLevel.Level2)
                    {
                        GetInfoLevel2(id, userObj);
                    }
                }
            }
            else
            {
                userObj = new UserObj();
                userObj.NickName = "";
                userObj.ID = id;
                GetInfoLevel2(id, userObj);
                // An unknown ID gets a new object that is cached only if GetInfoLevel2 reached
                // Level2, so a failed fetch returns an object holding just the ID and an empty
                // NickName and leaves the cache untouched.
                if (userObj.Level == DataLevel.Level2)
                    Cache.UserObjCache.AddUserObj(id, userObj);
            }
            return userObj;
        }

        public static void GetInfoLevel2(int id, UserObj userObj)
        {
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            Dictionary<string, object> dic = null;
            //如果已经登录
            if (UserConfig.LoginUserID > 0)
            {
                // Logged-in lookups POST the target as UserID and the viewer as ID; otherwise the
                // target is requested with a GET by id.
                dicCol.Add("UserID", id.ToString());
                dicCol.Add("ID", UserConfig.LoginUserID.ToString());
                dic = Net.WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IUserInfot, dicCol).GetList();
            }
            else
            {
                dicCol.Add("id", id.ToString());
                dic = Net.WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IUserInfo, dicCol).GetList();
            }
            // An empty response or a State other than "1" returns without touching userObj, so its
            // Level stays as before; callers see failure only through that Level.
            if (dic.Count == 0)
            {
                return;
            }
            if (MdConvert.ToString(dic["State"], "") == "1" && dic["Data"] != null && dic["Data"].ToString() != "")
            {
                Dictionary<string, object> userinfoObj = (Dictionary<string, object>)dic["Data"];
                if (userinfoObj != null)
                {
                    InitializationObjLevel2(userinfoObj, userObj);
                }
            }
        }

        public static List<BaseLeaf> GetPublicList(int compid)
        {
            string apiurl = InterfaceUrl.IUrl + InterfaceUrl.IPublicCompUser;

            List<BaseLeaf> users = new List<BaseLeaf>();
            // compid fills the placeholder in the URL template; unlike GetCompanyPublicUserList no
            // query parameters are sent.
            Dictionary<string, object> dic = Net.WebAPI.Get(string.Format(apiurl,compid.ToString())).GetList();
            if (dic.Count == 0)
            {
                return users;
            }
            if (MdConvert.ToString(dic["State"], "") == "1")
            {
                ArrayList orgList = (ArrayList)dic["Data"];
                for (int i = 0; i < orgList.Count; i++)
                {
                    Dictionary<string, object> single = (Dictionary<string, object>)orgList[i];
                    // int.Parse throws if ID is missing or not numeric, and nothing in this method
                    // catches it.
                    int userId = int.Parse(single["ID"].ToString());
                    if (Cache.UserObjCache.IsExistKey(userId))
                    {
                        UserObj userObj = Cache.UserObjCache.GetUserObj(userId);
                        InitializationObjLevel1(single, userObj);
                        // OrgGroupID and CompID are set after the Level1 fill, so they take OrgID
                        // and the requested compid even when the record carries its own CompID.
                        userObj.OrgGroupID = MdConvert.ToInt32(single["OrgID"], 0);
                        userObj.CompID = compid;
                        users.Add(userObj);
                    }
                    else
                    {
                        UserObj userObj = InitializationObjLevel1(single);
                        userObj.OrgGroupID = MdConvert.ToInt32(single["OrgID"], 0);
                        userObj.CompID = compid;
                        users.Add(userObj);
                    }
                }
            }
            return users;
        }

        public static UserObj GetUserObjLevel1ByMelvaria(string melvaria)
        {
            // A user already in the cache is returned as it stands, at whatever level it holds,
            // and the new response data is not applied to it. An unknown user is filled through
            // the Level2 path and cached. Any exception while reading the response, such as a
            // missing required key, gives null.
            UserObj userObj = new UserObj();
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            dicCol.Add("melvaria", melvaria);

            Dictionary<string, object> dic = Net.WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IGetUserInfoByMelvaria, dicCol).GetList();
            if (dic.Count == 0)
            {
                return null;
            }
            if (MdConvert.ToString(dic["State"], "") == "1")
            {
                try
                {
                    Dictionary<string, object> userinfoObj = (Dictionary<string, object>)dic["Data"];
                    if (Cache.UserObjCache.IsExistKey(MdConvert.ToInt32(userinfoObj["ID"], 0)))
                    {
                        return Cache.UserObjCache.GetUserObj(MdConvert.ToInt32(userinfoObj["ID"], 0));
                    }
                    else
                    {
                        InitializationObjLevel2(userinfoObj, userObj);
                        Cache.UserObjCache.AddUserObj(userObj.ID, userObj);
                        userObj.Level = DataLevel.Level2;
                        return userObj;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static UserObj GetUserInfoByID(int id)
        {
            Dictionary<string, string> dicCol = new Dictionary<string, string>();
            // Always asks the server and never reads or writes the cache. An empty response gives
            // null, but a State other than "1" returns an empty UserObj.
            UserObj userObj = new UserObj();
            Dictionary<string, object> dic = null;
            dicCol.Add("id", id.ToString());
            dic = Net.WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IUserInfo, dicCol).GetList();
            if (dic.Count == 0)
            {
                return null;
            }
            if (MdConvert.ToString(dic["State"], "") == "1" && dic["Data"] != null && dic["Data"].ToString() != "")
            {
                Dictionary<string, object> userinfoObj = (Dictionary<string, object>)dic["Data"];
                if (userinfoObj != null)
                {
                    InitializationObjLevel2(userinfoObj, userObj);
                }
            }
            return userObj;
        }

        public static UserObj InitializationObjLevel1(Dictionary<string, object> dicUserObj)
        {
            // Creates, caches and marks Level1 in that order; a required key missing from
            // dicUserObj throws from the two-argument fill before anything is cached.
            UserObj userObj = new UserObj();
            InitializationObjLevel1(dicUserObj, userObj);
            Cache.UserObjCache.AddUserObj(userObj.ID, userObj);
            userObj.Level = DataLevel.Level1;
            return userObj;
        }

        /// <summary>
        /// Required keys (UserName, RealName, ID, Signature, Melvaria, Email) throw if missing or null;
        /// optional keys are wrapped in try blocks so a missing one keeps the previous value,
        /// except Memo, which resets to "".
        /// </summary>
        public static void InitializationObjLevel1(Dictionary<string, object> dicUserObj, UserObj resUserObj)
        {
            try
            {
                resUserObj.Memo = dicUserObj["RemarkUserName"].ToString();
            }
            catch (Exception)
            {
                resUserObj.Memo = "";
            }
            try
            {
                // A PublicName that is present but null becomes "".
                resUserObj.PublicName = dicUserObj["PublicName"] == null ? "" : dicUserObj["PublicName"].ToString();
            }
            catch (Exception)
            {
            }
            resUserObj.NickName = dicUserObj["UserName"] == null ? "" : dicUserObj["UserName"].ToString();
            resUserObj.RealName = dicUserObj["RealName"] == null ? "" : dicUserObj["RealName"].ToString();
            try
            {
                // int.Parse fails on a null or non-numeric CompID, and the catch then keeps the
                // earlier CompID, for example 0 on a new object.
                resUserObj.CompID = int.Parse(dicUserObj["CompID"].ToString());
            }
            catch (Exception)
            {
            }
            // Required keys are read partway through, so a throw here leaves Memo, PublicName,
            // NickName, RealName and CompID already updated on resUserObj while the later fields
            // keep their old values.
            resUserObj.ID = int.Parse(dicUserObj["ID"].ToString());
            resUserObj.Signature = dicUserObj["Signature"].ToString();
            resUserObj.MelvariaNumber = dicUserObj["Melvaria"].ToString();
            try
            {
                resUserObj.Phone = dicUserObj["Phone"].ToString();
            }
            catch (Exception)
            {
            }
            resUserObj.Email = dicUserObj["Email"].ToString();
            try
            {
                resUserObj.OrgGroupID = MdConvert.ToInt32(dicUserObj["OrgID"],0);
            }
            catch (Exception)
            {
            }

            try
            {
                resUserObj.UserType = MdConvert.ToInt32(dicUserObj["UserType"], 0);
            }
            catch
            {
            }
            try
            {
                resUserObj.Duty = MdConvert.ToString(dicUserObj["Duty"], "");
            }
            catch
            {
            }
            try
            {
                resUserObj.PublicState = MdConvert.ToInt32(dicUserObj["PublicState"], 0);
            }
            catch
            { 
            }
        }

        public static void InitializationObjLevel2(Dictionary<string, object> dicUserObj, UserObj resUserObj)
        {
            // Runs the Level1 fill first, so a missing required Level1 key throws before any
            // Level2 field is touched. Address, City, District, Province, Sex and Melvaria are
            // read by indexer without a try, so a Dictionary without one of those keys throws
            // KeyNotFoundException.
            InitializationObjLevel1(dicUserObj, resUserObj);
            resUserObj.Address = MdConvert.ToString(dicUserObj["Address"],"");
            resUserObj.City = MdConvert.ToString(dicUserObj["City"],"");
            resUserObj.District = MdConvert.ToString(dicUserObj["District"],"");
            resUserObj.Level = DataLevel.Level2;
            resUserObj.Province = MdConvert.ToString(dicUserObj["Province"],"");
            resUserObj.Sex = MdConvert.ToString(dicUserObj["Sex"],"");
            try
            {
                // If OrgId is absent, the catch keeps the value that the Level1 fill set from
                // OrgID.
                resUserObj.OrgGroupID = MdConvert.ToInt32(dicUserObj["OrgId"], 0);
            }
            catch
            {
            }
            try
            {
                resUserObj.Tel = MdConvert.ToString(dicUserObj["Tel"],"");
            }
            catch
            {
            }
            resUserObj.MelvariaNumber = MdConvert.ToString(dicUserObj["Melvaria"],"");
        }

        public static List<UserObj> BaseListToList(List<BaseLeaf> lst)
        {
            List<UserObj> bList = new List<UserObj>();
            // Throws InvalidCastException if any element is not a UserObj and
            // NullReferenceException if lst is null; a null element passes through as null.
            foreach (var single in lst)
            {
                bList.Add( (UserObj)single);
            }
            return bList;
        }

        /// <summary>
        /// 判断当前登录用户是否拥有某种权限
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsHasAuthority(string key)
        {
            // Grants only when the key is present in UserConfig.UserAuth and its value converts to
            // 1 or more. For example, with "a:1,b:0" loaded, "a" gives true, while "b" and any
            // unknown key give false.
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (UserConfig.UserAuth != null && UserConfig.UserAuth.ContainsKey(key))
            {
                if (MdConvert.ToInt32(UserConfig.UserAuth[key],0) >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化操作许可
        /// </summary>
        /// <param name="auth1"></param>
        public static void IntializeUserAuth(string auth1)
        {
            // auth1 must not be null, since Trim is called on it. The table is replaced before
            // parsing, so earlier permissions are dropped even when no pair parses.
            string temp = auth1.Trim();
            UserConfig.UserAuth = new System.Collections.Hashtable();
            string[] authArr = temp.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var single in authArr)
            {
                try
                {
                    // Each comma-separated part splits at ':' into key and value, for example
                    // "a:1" gives a → "1". A part with no value throws IndexOutOfRangeException,
                    // and a repeated key makes Hashtable.Add throw. Both are swallowed, so that
                    // part is skipped and the first value for a key wins.
                    string[] authArr2 = single.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    UserConfig.UserAuth.Add(authArr2[0], authArr2[1]);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 修改备注名
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="remarkName"></param>
        /// <param name="groupId"></param>
        /// <param name="createUserId"></param>
        /// <returns></returns>
        public static bool ChangeRemarkName(int userId,string remarkName,int groupId,int createUserId)
        {
            string url = InterfaceUrl.IUrl + InterfaceUrl.IChangeRemarkName;
            Dictionary<string,string> dicCol = new Dictionary<string,string>();
            dicCol.Add("RemarkName", remarkName);
            dicCol.Add("GroupID", groupId.ToString());
            dicCol.Add("CreateUser", createUserId.ToString());

            // userId travels in the query string and the remark data in the posted form; an empty
            // response counts as failure.
            Dictionary<string, object> dic = Net.WebAPI.Post(url + "?userid=" + userId.ToString(), dicCol).GetList();
            if (dic.Count > 0 && MdConvert.ToString(dic["State"], "") == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool ChangeOldUserPwd(string pwd)
        {
            string changePwdUrl=InterfaceUrl.IUrl + InterfaceUrl.IReChangePwd;

            Dictionary<string,string> dicCol = new Dictionary<string,string>();
            dicCol.Add("pwd", pwd);
            // Changes the password of the logged-in user only, since the target ID comes from
            // UserConfig.LoginUserID rather than a parameter.
            Dictionary<string, object> dic = Net.WebAPI.Post(changePwdUrl + "?id=" + UserConfig.LoginUserID.ToString(), dicCol).GetList();
            if (dic.Count > 0 && MdConvert.ToString(dic["State"], "") == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// User record shared through the cache. Its display properties override BaseLeaf members and
    /// depend on static state: CurrentGroupType here and the login company in UserConfig.
    /// </summary>
    [Serializable]
    public class UserObj:BaseLeaf
    {
        /// <summary>
        /// Static, so changing it switches GroupID for every UserObj at once: 0 selects
        /// FriendGroupID, and any other value selects OrgGroupID.
        /// </summary>
        public static int CurrentGroupType { get; set; }
        public UserObj(bool isdefault=false)
        {
            IsIntilizeDefaultLogo = isdefault;
        }

        public bool IsIntilizeDefaultLogo { get; set; }

        public string Sex { get; set; }

        public string Address;  //常用地址
        public string City;     //常用城市
        public string District; //常用区域
        public string Province; //常用省份
        public int LoginType { get; set; }
        public string UserAuth { get; set; }
        public int UserType;
        public string UUID { get; set; }
        public bool IsOldUser { get; set; }
        public bool NeedReg;
        public bool IsLimit { get; set; }

        //个人分组标识ID
        public int FriendGroupID { get; set; }

        //组织机构分组标识ID
        public int OrgGroupID { get; set; }

        public override int GroupID
        {
            get
            {
                if (CurrentGroupType == 0)
                {
                    return FriendGroupID;
                }
                else
                {
                    return OrgGroupID;
                }
            }
        }

        //描述
        public string Signature { get; set; }

        public int CompID { get; set; }

        public string CompanyName { get; set; }

        //备注名
        public string Memo { get; set; }

        //真实姓名
        public string RealName { get; set; }

        //昵称
        public string NickName { get; set; }

        //公司号显示名称
        public string PublicName { get; set; }

        //是否在公司号成员中显示，0:不显示，1:显示
        public int PublicState { get; set; }

        public string MelvariaNumber { get; set; }

        public string Duty { get; set; }

        public string Phone { get; set; }

        public string Tel { get; set; }

        public string Email { get; set; }

        //此对象当前所处的级别
        public DataLevel Level { get; set; }

        public DateTime? LastViewTime { get; set; }

        /// <summary>
        /// Display priority: Memo first. Then RealName for the same company or PublicName for
        /// another. Then NickName, and MelvariaNumber last.
        /// </summary>
        public override string ViewName
        {
            get
            {
                if (string.IsNullOrEmpty(Memo) == false)
                {
                    return Memo;
                }
                else
                {
                    // For example, a user from another company with an empty Memo, RealName "R"
                    // and an empty PublicName shows NickName, because RealName counts only when
                    // CompID equals the login company.
                    if (UserConfig.LoginCompanyID == CompID)
                    {
                        if (string.IsNullOrEmpty(RealName) == false)
                        {
                            return RealName;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(PublicName))
                        {
                            return PublicName;
                        }
                    }
                    if (string.IsNullOrEmpty(NickName) == false)
                    {
                        return NickName;
                    }
                    else
                    {
                        return MelvariaNumber;
                    }
                }
            }
        }

        public override string SubViewName
        {
            get
            {
                // A CompID of 0 or below means no company, so the signature is shown instead of
                // the company name.
                if (CompID <= 0)
                {
                    return Signature;
                }
                else
                {
                    return CompanyName;
                }
            }
        }

        public override string IconPath
        {
            get
            {
                // Objects built with isdefault true, as GetCompanyOrgUserList does, always show
                // the packaged default image; others get a path from ImageUtility built from ID
                // and CompID.
                if (IsIntilizeDefaultLogo)
                {
                    return "pack://application:,,,/butility;component/images/userDefaultLogo.jpg";
                }
                return ImageUtility.GetUserLogoPath(this.ID, CompID, false);
            }
        }

        public override string LinkTime
        {
            get 
            {
                // Without a last view time the text is empty; otherwise the time is formatted with
                // the pattern HH:mm, for example 14:05.
                if (this.LastViewTime.HasValue == false)
                {
                    return "";
                }
                return Galrarix.MdConvert.ToDateTimeString(this.LastViewTime.Value, "HH:mm",true);
            }
        }
    }
}
