/*
 * Wraps LinkClassIndustryDal in static calls. Update has two overloads: one builds a fresh DAL on
 * its default connection, and the other uses the caller's. IsExist, InsertNewData and GetObjById
 * always take the caller's DAL, and GetAllObj makes a DAL for a given connection key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
using Galrarix.B.DAL;
namespace Galrarix.B.Offline.BLL
{
    public class LinkClassIndustryBll
    {

        public static bool IsExist(int id, LinkClassIndustryDal pkgDal)
        {
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr)
        {
            // A new DAL is created on each call, so this overload writes only through the default
            // connection.
            LinkClassIndustryDal compDal = new LinkClassIndustryDal();
            compDal.Update(dr);
        }
        public static void Update(DataRow dr, LinkClassIndustryDal dal)
        {

            dal.Update(dr);
        }
        public static void InsertNewData(DataRow dr, LinkClassIndustryDal compDal)
        {

            compDal.InsertNew(dr);
        }

        public static DataTable GetObjById(int id , LinkClassIndustryDal bll)
        {
            // An empty table comes back for a null DataSet or one with no tables; otherwise the
            // first table comes back, possibly with zero rows.
            DataTable dt = new DataTable();
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);

            DataSet ds = bll.GetList("*", "id desc", new SearchParameter[] { searchId });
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

        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            var dal = new LinkClassIndustryDal();
            // An empty key keeps the default connection; any other key redirects the full read.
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
