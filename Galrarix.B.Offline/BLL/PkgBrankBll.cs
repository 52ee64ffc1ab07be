/*
 * Static wrappers over PkgBrankDal. Update can build its own DAL or use the caller's, and IsExist
 * and InsertNewData use the caller's. GetObjById creates its own DAL, so it always reads through
 * the default connection, while GetAllObj can target another key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
using Galrarix.B.DAL;
namespace Galrarix.B.Offline.BLL
{
    public class PkgBrankBll
    {

        public static bool IsExist(int id, PkgBrankDal pkgDal)
        {
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr)
        {
            PkgBrankDal compDal = new PkgBrankDal();
            compDal.Update(dr);
        }
        public static void Update(DataRow dr, PkgBrankDal dal)
        {

            dal.Update(dr);
        }
        public static void InsertNewData(DataRow dr, PkgBrankDal compDal)
        {

            compDal.InsertNew(dr);
        }

        public static DataTable GetObjById(int id)
        {
            DataTable dt = new DataTable();
            // A fresh DAL with no key set is used here. A null DataSet or one with no tables gives
            // an empty table, and an absent ID gives a zero-row table.
            PkgBrankDal dal = new PkgBrankDal();
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);

            DataSet ds = dal.GetList("*", "id desc", new SearchParameter[] { searchId });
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
            var dal = new PkgBrankDal();
            // "" keeps the default connection; any other key redirects the unfiltered read.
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
