/*
 * Fetches company lists and details from the web API and turns each JSON row into a CompanyObj for
 * display. Full records go through CompanyObjCache: GetInfo returns a cached object whose Level is
 * high enough and otherwise calls GetLevel2InfoFromNet, while GetAllResouceList refreshes cached
 * objects in place at level 1. The recent, collected and downstream lists build fresh uncached
 * objects with the default logo, and each clears its shared static flag when a page comes back
 * without rows. The list requests and SaveCompany read the login IDs from UserConfig, so a user
 * must be logged in first.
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
    public class Company
    {
        /// <summary>
        /// Shared by all callers, these flags start true and are set false by GetRecentViewList,
        /// GetCollectComp and GetDownComp respectively when a response has no Rows entry or an
        /// empty one. Nothing in this class sets them back to true, so a caller that pages on them
        /// stops after the first empty page.
        /// </summary>
        public static bool ViewCompIsHasData = true;
        public static bool CollectCompIsHasData = true;
        public static bool DownCompIsHasData = true;

        /// <summary>
        /// 获取企业授权许可
        /// </summary>
        /// <returns></returns>
        public static List<BaseLeaf> GetAllResouceList()
        {
            List<BaseLeaf> lst = new List<BaseLeaf>();
            string url = InterfaceUrl.IUrl + InterfaceUrl.ICompResources;

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("userid", UserConfig.LoginUserID.ToString());
            para.Add("compid", UserConfig.LoginCompanyID.ToString());

            // The response is expected to hold a State flag and a comps array whose rows carry ID,
            // GroupID, Melvaria and CompName.
            Dictionary<string, object> result = WebAPI.Get(url, para).GetList();
            // A failed request that returns an empty dictionary yields an empty list.
            if (result.Count > 0 && result["State"].ToString2() == "1")
            {
                ArrayList valArr = (ArrayList)result["comps"];
                for (var j = 0; j < valArr.Count; j++)
                {
                    var value = (Dictionary<string, object>)valArr[j];
                    // int.Parse throws on a missing or non-numeric ID, which ends the whole call
                    // instead of skipping the row.
                    int compID = int.Parse(value["ID"].ToString());

                    // A cached company is updated through the object the cache returns instead of
                    // being replaced. InitializationObjLevel1 also resets its Level to Level1, so
                    // a later GetInfo asking for Level2 fetches it again.
                    if (CompanyObjCache.IsExistKey(compID))
                    {
                        CompanyObj compObj = CompanyObjCache.GetCompany(compID);
                        InitializationObjLevel1(value, compObj);
                        lst.Add(compObj);
                    }
                    else
                    {
                        // The one-argument overload builds a new object and adds it to the cache.
                        lst.Add(InitializationObjLevel1(value));
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// 获取最近查看的列表
        /// </summary>
        /// <returns></returns>
        public static List<BaseLeaf> GetRecentViewList(int page = 0, int count = 0)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("id", UserConfig.LoginUserID.ToString());
            List<BaseLeaf> lst = null;

            // Paging goes in the query string while the body carries the user ID again; with the
            // defaults the query ends in page=0&count=0.
            Dictionary<string, object> result = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IUserBrowserComp + "?id=" + UserConfig.LoginUserID + "&page=" + page + "&count=" + count, para).GetList();

            // Null can mean a failed request, a non-1 State or a missing Rows entry, while an
            // empty page gives an empty list.
            if (result.Count == 0)
                return null;

            if (result["State"].ToString2() != "1")
                return null;

            if (result["Rows"] != null)
            {
                lst = new List<BaseLeaf>();

                ArrayList valArr = (ArrayList)result["Rows"];
                if (valArr.Count > 0)
                {
                    for (var i = 0; i < valArr.Count; i++)
                    {
                        var value = (Dictionary<string, object>)valArr[i];

                        // These objects carry the default logo flag and are not added to
                        // CompanyObjCache.
                        CompanyObj compObj = new CompanyObj(true);

                        // CurrentSubViewType 0 makes SubViewName show the region, but these rows
                        // set no Province, City or District, so it comes out as just the two
                        // separating spaces.
                        compObj.CurrentSubViewType = 0;
                        compObj.LeafType = 1;
                        compObj.ID = value["CompID"].ToInt();
                        compObj.Name = value["CompName"].ToString();
                        compObj.MelvariaNumber = value["Melvaria"].ToString();
                        compObj.Domain = value["Domain"].ToString();
                        // ViewDate is unboxed straight to long and read as DateTime ticks, so it
                        // must arrive boxed as a long; LinkTime then shows it as a date.
                        compObj.LastViewTime = new DateTime((long)value["ViewDate"]);

                        lst.Add(compObj);
                    }
                }
                else
                {
                    ViewCompIsHasData = false;
                }
            }
            else
            {
                ViewCompIsHasData = false;
            }

            return lst;
        }

        /// <summary>
        /// 删除访问记录企业
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeleteRecordComp(int id)
        {
            bool isdel = false;
            // Any exception, whether from the request or from reading State, is swallowed and
            // reported as false.
            try
            {
                string url = InterfaceUrl.IUrl + InterfaceUrl.IDeleteRecordComp;
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("compid", id.ToString());
                para.Add("userid", UserConfig.LoginUserID.ToString());
                JsonObj result = WebAPI.Post(url, para);
                if (result.Get("State").ToString2() == "1")
                {
                    isdel = true;
                }
            }
            catch (Exception)
            {

            }

            return isdel;
        }

        /// <summary>
        /// 获取收藏企业
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pagecount"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetCollectComp(int page, int pagecount)
        {
            List<BaseLeaf> lst = null;
            // Same shape as GetRecentViewList, but a GET with paging only in the query string.
            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IGetCollectComp + "?id=" + UserConfig.LoginUserID + "&page=" + page + "&count=" + pagecount).GetList();
            if (result.Count == 0)
                return null;

            if (result["State"].ToString2() != "1")
                return null;

            if (result["Rows"] != null)
            {
                lst = new List<BaseLeaf>();

                ArrayList valArr = (ArrayList)result["Rows"];
                if (valArr.Count > 0)
                {
                    for (var i = 0; i < valArr.Count; i++)
                    {
                        var value = (Dictionary<string, object>)valArr[i];

                        CompanyObj compObj = new CompanyObj(true);

                        compObj.CurrentSubViewType = 0;
                        compObj.LeafType = 1;
                        // CollectID is the collection record's own key, which is what
                        // CancleCollect posts.
                        compObj.CollectID = value["CollectID"].ToInt();
                        compObj.ID = value["CompID"].ToInt();
                        compObj.Name = value["CompName"].ToString();
                        // Null Melvaria and Domain values become empty strings here, while the
                        // recent and downstream lists call ToString on them directly.
                        compObj.MelvariaNumber = (value["Melvaria"] ?? "").ToString();
                        compObj.Domain = (value["Domain"] ?? "").ToString();

                        // CollectDate goes through its string form before long.Parse, so an int or
                        // a long both parse; the collection time is kept in LastViewTime, which
                        // LinkTime formats.
                        compObj.LastViewTime = new DateTime(long.Parse(value["CollectDate"].ToString()));

                        lst.Add(compObj);
                    }
                }
                else
                {
                    CollectCompIsHasData = false;
                }
            }
            else
            {
                CollectCompIsHasData = false;
            }

            return lst;
        }

        /// <summary>
        /// 取消收藏企业
        /// </summary>
        /// <param name="collectid"></param>
        /// <returns></returns>
        public static bool CancleCollect(int collectid)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("collectId", collectid.ToString());

            JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IDelCollectComp, para);

            // An empty response is treated as failure before State is read.
            if (result.GetList().Count == 0)
                return false;

            if (result.Get("State").ToString() == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取下游企业
        /// </summary>
        /// <returns></returns>
        public static List<BaseLeaf> GetDownComp(int page, int pagecount)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("id", UserConfig.LoginUserID.ToString());
            para.Add("page", page.ToString());
            para.Add("count", pagecount.ToString());

            List<BaseLeaf> lst = null;
            // Page, count and user ID go in the query string; only CompID, CompName, Melvaria and
            // Domain are read from each row.
            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IGetDownComp + "?id=" + UserConfig.LoginUserID + "&page=" + page + "&count=" + pagecount).GetList();

            if (result.Count == 0)
                return null;

            if (result["State"].ToString2() != "1")
                return null;

            if (result["Rows"] != null)
            {
                lst = new List<BaseLeaf>();

                ArrayList valArr = (ArrayList)result["Rows"];
                if (valArr.Count > 0)
                {
                    for (var i = 0; i < valArr.Count; i++)
                    {
                        var value = (Dictionary<string, object>)valArr[i];

                        // Downstream rows carry no date, so LastViewTime stays null and LinkTime
                        // shows an empty string.
                        CompanyObj compObj = new CompanyObj(true);

                        compObj.CurrentSubViewType = 0;
                        compObj.LeafType = 1;
                        compObj.ID = value["CompID"].ToInt();
                        compObj.Name = value["CompName"].ToString();
                        compObj.MelvariaNumber = value["Melvaria"].ToString();
                        compObj.Domain = value["Domain"].ToString();

                        lst.Add(compObj);
                    }
                }
                else
                {
                    DownCompIsHasData = false;
                }
            }
            else
            {
                DownCompIsHasData = false;
            }

            return lst;
        }

        /// <summary>
        /// Resolves a Melvaria number to a company ID with one request, then gets the full card
        /// through GetCompanyCard, which may answer from the cache or make a second request. Null
        /// comes back only when the lookup fails; a failed second request still yields a CompanyObj
        /// holding just the ID.
        /// </summary>
        public static CompanyObj GetCompanyInfoByMelvaria(string melvaria)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("qybs", melvaria);

            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.ICompGetIdByQybs, para).GetList();

            // A network failure that returns an empty dictionary yields null.
            if (result.Count > 0 && result["State"].ToString2() == "1")
            {
                // Data is a single object here, unlike the Data array read by
                // GetLevel2InfoFromNet.
                var obj = (Dictionary<string, object>)result["Data"];
                int compId = obj["ID"].ToInt();
                return GetCompanyCard(compId);
            }

            return null;
        }

        /// <summary>
        /// 获取企业名片
        /// </summary>
        /// <param name="compid"></param>
        public static CompanyObj GetCompanyCard(int compid)
        {
            // Asking for Level2 means a cached level-1 entry from GetAllResouceList leads to a
            // network fetch.
            return GetInfo(compid, DataLevel.Level2);
        }

        /// <summary>
        /// Returns the cached object when its Level does not compare below the requested level;
        /// otherwise it calls GetLevel2InfoFromNet whatever level was asked for. Neither branch can
        /// yield null.
        /// </summary>
        public static CompanyObj GetInfo(int id, DataLevel level)
        {
            CompanyObj obj = CompanyObjCache.GetCompany(id);
            if (obj == null)
            {
                //缓存中不存在，从网络获取
                obj = GetLevel2InfoFromNet(id);
            }
            else
            {
                //缓存对象的级别低于要求的级别时，从网络重新获取
                if (obj.Level < level)
                {
                    obj = GetLevel2InfoFromNet(id);
                }
                else
                {
                    //当前可以直接返回
                    return obj;
                }
            }

            return obj;
        }

        /// <summary>
        /// 从Net去获取2级
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static CompanyObj GetLevel2InfoFromNet(int id)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            // The numeric company ID is sent under qybs, the same key GetCompanyInfoByMelvaria
            // uses for a Melvaria number.
            para.Add("qybs", id.ToString());

            Dictionary<string, object> result = WebAPI.Get(InterfaceUrl.IUrl + InterfaceUrl.IComanyInfo, para).GetList();
            // A failed request, a non-1 State or an empty Data array all give a bare object with
            // only the ID and the default Level; it is not cached, so the next GetInfo for that ID
            // tries the network again.
            if (result.Count == 0)
                return new CompanyObj() { ID = id };

            if (result["State"].ToString2() == "1")
            {
                ArrayList dataArr = (ArrayList)result["Data"];
                if (dataArr.Count > 0)
                {
                    var value = (Dictionary<string, object>)dataArr[0];
                    CompanyObj compObj = CompanyObjCache.GetCompany(id) ?? new CompanyObj();
                    InitializationObjLevel2(value, compObj);
                    // Only a successful fetch is cached; a lower-level entry for the same id is
                    // filled in place.
                    CompanyObjCache.AddCompany(compObj.ID, compObj);

                    return compObj;
                }
            }

            return new CompanyObj() { ID = id };
        }



        /// <summary>
        /// 企业对象 实体化 第一级
        /// </summary>
        /// <param name="dicPkgClassObj"></param>
        /// <returns></returns>
        public static CompanyObj InitializationObjLevel1(Dictionary<string, object> dicPkgClassObj)
        {
            // GetAllResouceList calls this only for IDs the cache does not hold yet.
            CompanyObj compObj = new CompanyObj();

            InitializationObjLevel1(dicPkgClassObj, compObj);

            CompanyObjCache.AddCompany(compObj.ID, compObj);

            return compObj;
        }

        /// <summary>
        /// Writes the four list-level fields and marks the object Level1. A missing key throws
        /// KeyNotFoundException and int.Parse throws on a non-numeric GroupID or ID. Detail fields
        /// from an earlier level-2 fill, such as Phone, are left as they are.
        /// </summary>
        public static void InitializationObjLevel1(Dictionary<string, object> dicCompany, CompanyObj companyObj)
        {
            companyObj.GroupID = int.Parse(dicCompany["GroupID"].ToString());
            companyObj.ID = int.Parse(dicCompany["ID"].ToString());
            companyObj.MelvariaNumber = dicCompany["Melvaria"].ToString();
            companyObj.Name = dicCompany["CompName"].ToString();
            companyObj.Level = DataLevel.Level1;
        }

        /// <summary>
        /// Writes the full detail set and marks the object Level2. Every key read outside the try
        /// blocks must be present or the Dictionary indexer throws; ID and GroupID go through ToInt
        /// rather than int.Parse.
        /// </summary>
        public static void InitializationObjLevel2(Dictionary<string, object> dicCompany, CompanyObj companyObj)
        {
            companyObj.GroupID = dicCompany["GroupID"].ToInt();
            companyObj.ID = dicCompany["ID"].ToInt();
            companyObj.MelvariaNumber = dicCompany["Melvaria"].ToString();
            companyObj.Name = dicCompany["CompName"].ToString();
            companyObj.JoinLevel = dicCompany["JoinLevel"].ToInt();
            companyObj.Phone = dicCompany["Phone"].ToString();
            companyObj.Tel = dicCompany["Tel"].ToString();
            companyObj.Province = dicCompany["Province"].ToString();
            companyObj.City = dicCompany["City"].ToString();
            companyObj.District = dicCompany["District"].ToString();
            companyObj.Address = dicCompany["Address"].ToString();
            companyObj.Fax = dicCompany["Fax"].ToString();
            companyObj.EMail = dicCompany["EMail"].ToString();
            companyObj.Domain = dicCompany["Domain"].ToString();
            companyObj.Level = DataLevel.Level2;

            // MainProduct and AppArea are optional: a missing key or a null value throws inside
            // the try and leaves an empty string.
            try
            {
                companyObj.MainProduct = dicCompany["MainProduct"].ToString().ToString2();
            }
            catch (Exception)
            {
                companyObj.MainProduct = "";
            }

            try
            {
                companyObj.AppArea = dicCompany["AppArea"].ToString().ToString2();
            }
            catch (Exception)
            {
                companyObj.AppArea = "";
            }
        }

        /// <summary>
        /// 包裹list转 对象List
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static List<CompanyObj> BaseListToList(List<BaseLeaf> lst)
        {
            List<CompanyObj> newlst = new List<CompanyObj>();
            // Each element is cast, so one that is not a CompanyObj throws InvalidCastException,
            // and a null list throws before the loop starts.
            foreach (BaseLeaf l in lst)
            {
                newlst.Add((CompanyObj)l);
            }

            return newlst;
        }

        /// <summary>
        /// 保存企业基本信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool SaveCompany(CompanyObj obj)
        {
            // Only region, address and contact fields are sent; Tel, Domain, Name and the other
            // properties are not written by this call.
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("Province", obj.Province);
            para.Add("City", obj.City);
            para.Add("District", obj.District);
            para.Add("Address", obj.Address);
            para.Add("Phone", obj.Phone);
            para.Add("Fax", obj.Fax);
            para.Add("EMail", obj.EMail);
            // The target company is UserConfig.LoginCompanyID in the query string, not obj.ID, and
            // no CompanyObjCache entry is updated.
            JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IUpdateComInfo + "?qybs=" + UserConfig.LoginCompanyID.ToString(), para);

            var dic = result.GetList();
            // A failed request that returns an empty dictionary is reported as false.
            if (dic.Count > 0 && dic["State"].ToString2() == "1")
                return true;
            else
                return false;
        }
    }
}
