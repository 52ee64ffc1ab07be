/*
 * Loads a company's organization units from the web API into CompanyGroupObj instances and sends
 * add, move, delete and rename requests for them. Both list methods refresh any group already in
 * CompanyGroupObjCache in place and otherwise build a new object through the same parser, which
 * accepts two spellings for the name and parent keys. Only GetWholeList with isAddCache true puts
 * new groups into the cache. The edit methods hand the server's Message back through an out
 * parameter on failure and leave the cache alone.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Galrarix;
using Galrarix.B.Cache;
using Galrarix.Net;
using Galrarix.Data;

#endregion

namespace Galrarix.B
{
    /// <summary>
    /// 组织机构集合
    /// </summary>
    public class CompanyGroup
    {
        /// <summary>
        /// 获取整个企业的机构
        /// </summary>
        /// <returns></returns>
        public static List<BaseGroup> GetWholeList()
        {
            // Targets the logged-in company and leaves newly seen groups out of the cache.
            return CompanyGroup.GetWholeList(UserConfig.LoginCompanyID, false);
        }

        /// <summary>
        /// 获取整个企业的机构
        /// </summary>
        /// <param name="compid">企业编号</param>
        /// <param name="isAddCache">是否加入缓存</param>
        /// <returns></returns>
        public static List<BaseGroup> GetWholeList(int compid, bool isAddCache)
        {
            List<BaseGroup> lst = new List<BaseGroup>();
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("qybs", compid.ToString());

            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IComOrg, para).GetList();

            //网络访问有问题直接返回 不用处理
            if (result.Count == 0)
                return lst;

            if (result["State"].ToString2() == "1")
            {
                ArrayList valArr = (ArrayList)result["Data"];
                for (var j = 0; j < valArr.Count; j++)
                {
                    var value = (Dictionary<string, object>)valArr[j];
                    // A missing or non-numeric ID throws out of the method instead of skipping the
                    // row.
                    int groupId = int.Parse(value["ID"].ToString());

                    // Cached groups are refreshed whatever isAddCache says; the flag only decides
                    // whether unseen groups get added.
                    if (CompanyGroupObjCache.IsExistKey(groupId))
                    {
                        CompanyGroupObj groupObj = CompanyGroupObjCache.GetCompanyGroupObj(groupId);
                        CompanyGroup.InitializationObj(value, groupObj);
                        lst.Add(groupObj);
                    }
                    else
                    {
                        lst.Add(InitializationObj(value, isAddCache));
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// 获取公有云企业机构列表
        /// </summary>
        /// <param name="compid">企业编号</param>
        /// <returns></returns>
        public static List<BaseGroup> GetPublicList(int compid)
        {
            List<BaseGroup> lst = new List<BaseGroup>();
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("qybs", compid.ToString());

            // string.Format fills the company ID into any {0} placeholder of the IPublicOrg URL
            // template, and null is passed in place of parameters.
            Dictionary<string, object> result = WebAPI.Get(string.Format(InterfaceUrl.IUrl + InterfaceUrl.IPublicOrg, compid.ToString()), null).GetList();
            if (result.Count == 0)
                return lst;

            if (result["State"].ToString2() == "1")
            {
                ArrayList valArr = (ArrayList)result["Data"];
                for (var j = 0; j < valArr.Count; j++)
                {
                    var value = (Dictionary<string, object>)valArr[j];
                    int groupId = int.Parse(value["ID"].ToString());

                    if (CompanyGroupObjCache.IsExistKey(groupId))
                    {
                        CompanyGroupObj groupObj = CompanyGroupObjCache.GetCompanyGroupObj(groupId);
                        CompanyGroup.InitializationObj(value, groupObj);
                        lst.Add(groupObj);
                    }
                    else
                    {
                        // Groups first seen through this list are never cached.
                        lst.Add(InitializationObj(value, false));
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="orgname"></param>
        /// <param name="parid"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool AddOrg(string orgname, int parid,out CompanyGroupObj group ,out string error)
        {
            error = "";
            group = null;
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("CompID", UserConfig.LoginCompanyID.ToString());
            para.Add("OrgName", orgname);
            para.Add("ParID", parid.ToString());
            para.Add("CreateUser", UserConfig.LoginUserID.ToString());

            // The company ID is sent twice: as CompID in the body and as qybs in the query string.
            JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IAddCompOrg + "?qybs=" + UserConfig.LoginCompanyID, para);
            if (result.Get("State").ToString2() == "1")
            {
                group = new CompanyGroupObj();
                // On success Data holds the new unit's ID; the returned object is built locally
                // from the inputs and is not cached.
                group.ID = result.Get("Data").ToInt();
                group.Name = orgname;
                group.ParentID = parid;

                error = "添加成功!";
                return true;
            }
            else
            {
                // On failure the server's Message is handed back and group stays null.
                error=result.Get("Message").ToString2();
                return false;
            }

        }

        /// <summary>
        /// 移动机构
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="parentid"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool MoveOrg(int groupid, int parentid, out string error)
        {
            // error starts as the success text, so a caller can show it unchanged when the method
            // returns true.
            error = "移动成功";
            string url = InterfaceUrl.IUrl + InterfaceUrl.IChangeOrgParent;

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("parentid", parentid.ToString());

            JsonObj result = WebAPI.Post(url + "?orgid=" + groupid, para);
            if (result.Get("State").ToString2() == "1" )
            {
                return true;
            }

            error = result.Get("Message").ToString2();
            return false;
        }

        /// <summary>
        /// 删除机构
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool DeleteOrg(int groupid, out string error)
        {
            error = "删除成功";
            string url = InterfaceUrl.IUrl + InterfaceUrl.IDeleteOrg;

            Dictionary<string, string> para = new Dictionary<string, string>();

            // Deletion is a GET with the unit ID in the query string and an empty parameter
            // dictionary.
            JsonObj result = WebAPI.Get(url + "?orgid=" + groupid, para);
            if (result.Get("State").ToString2() == "1")
            {
                return true;
            }

            error = result.Get("Message").ToString2();
            return false;
        }

        /// <summary>
        /// 修改机构名称
        /// </summary>
        /// <param name="orgid"></param>
        /// <param name="newname"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool ChangeOrgName(int orgid,string newname, out string error)
        {
            error = "修改成功";
            string url = InterfaceUrl.IUrl + InterfaceUrl.IUpdateOrgName;

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("orgname",newname);

            // The new name travels in the body under orgname and the unit ID in the query string.
            JsonObj result = WebAPI.Post(url + "?orgid=" + orgid, para);
            if (result.Get("State").ToString2() == "1")
            {
                return true;
            }

            error = result.Get("Message").ToString2();
            return false;
        }

        /// <summary>
        /// 组织机构对象 实体化
        /// </summary>
        /// <param name="dicCompGroup"></param>
        /// <returns></returns>
        public static CompanyGroupObj InitializationObj(Dictionary<string, object> dicCompGroup, bool isAddCache)
        {
            CompanyGroupObj resGroupObj = new CompanyGroupObj();

            InitializationObj(dicCompGroup, resGroupObj);

            // Caching happens only after every field has parsed, so a row that throws never enters
            // the cache.
            if (isAddCache)
            {
                CompanyGroupObjCache.AddCompanyGroupObj(resGroupObj.ID, resGroupObj);
            }

            return resGroupObj;
        }

        /// <summary>
        /// Fills Name, ParentID and ID in that order. Any exception reading GroupName falls back to
        /// orgName, and a failed ParentID parse falls back to ParID; if the fallback fails too, its
        /// exception leaves the method. Because ID is parsed last, a failure there leaves an
        /// existing object with new Name and ParentID but its old ID.
        /// </summary>
        public static void InitializationObj(Dictionary<string, object> dicCompGroup, CompanyGroupObj resGroupObj)
        {
            try
            {
                resGroupObj.Name = dicCompGroup["GroupName"].ToString2();
            }
            catch (Exception)
            {
                resGroupObj.Name = dicCompGroup["orgName"].ToString2();
            }

            try
            {
                resGroupObj.ParentID = int.Parse(dicCompGroup["ParentID"].ToString());
            }
            catch (Exception)
            {
                resGroupObj.ParentID = int.Parse(dicCompGroup["ParID"].ToString());
            }

            resGroupObj.ID = int.Parse(dicCompGroup["ID"].ToString());
        }
    }

    /// <summary>
    /// Adds nothing to BaseGroup; it gives company units their own type for CompanyGroupObjCache
    /// and the list builders.
    /// </summary>
    public class CompanyGroupObj : BaseGroup
    {

    }
}
