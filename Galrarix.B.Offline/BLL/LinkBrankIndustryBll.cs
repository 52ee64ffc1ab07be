/*
 * Static pass-throughs to LinkBrankIndustryDal. IsExist, Update, InsertNewData and GetObjById use
 * the DAL the caller passes, so its connection key picks the database. GetAllObj builds its own
 * DAL for a given key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
using Galrarix.B.DAL;
namespace Galrarix.B.Offline.BLL
{
    public class LinkBrankIndustryBll
    {
        public static bool IsExist(int id, LinkBrankIndustryDal pkgDal)
        {
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr, LinkBrankIndustryDal pkgDal)
        {

            pkgDal.Update(dr);
        }
        public static void InsertNewData(DataRow dr, LinkBrankIndustryDal pkgDal)
        {

            pkgDal.InsertNew(dr);
        }
        /// <summary>
        /// Returns an empty table only when the DAL gives no DataSet or no tables; an ID that does
        /// not match gives the first table with zero rows.
        /// </summary>
        public static DataTable GetObjById(int id , LinkBrankIndustryDal pkgDal)
        {
            DataTable dt = new DataTable();
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);

            DataSet ds = pkgDal.GetList("*", "id desc", new SearchParameter[] { searchId });
            if (ds == null)
            {
                return dt;
            }
            if (ds.Tables.Count <= 0)
            {
                return dt;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// An empty key leaves the DAL on its default connection; GetList(null) is given no search
        /// parameters, so the whole set is read.
        /// </summary>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            var dal = new LinkBrankIndustryDal();
            if (strConKey != "")
            {
                dal.ConnectionKeyExt = strConKey;
            }
            DataSet ds = dal.GetList(null);
            if (ds == null)
            {
                return dt;
            }
            if (ds.Tables.Count <= 0)
            {
                return dt;
            }
            return ds.Tables[0];
        }
    }
}
