/*
 * Static wrappers over LinkClassBrankDal. IsExist, Update, InsertNewData and GetObjById all act
 * through the DAL the caller supplies, so one configured instance serves many calls. GetAllObj
 * creates a DAL bound to the given key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
using Galrarix.B.DAL;
namespace Galrarix.B.Offline.BLL
{
    public class LinkClassBrankBll
    {
        public static bool IsExist(int id, LinkClassBrankDal pkgDal)
        {
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr, LinkClassBrankDal pkgDal)
        {

            pkgDal.Update(dr);
        }
        public static void InsertNewData(DataRow dr, LinkClassBrankDal pkgDal)
        {

            pkgDal.InsertNew(dr);
        }
        /// <summary>
        /// Filters on ID and sorts by id descending. Callers get an empty table for a null DataSet
        /// or one with no tables, and a zero-row table when the ID is absent.
        /// </summary>
        public static DataTable GetObjById(int id , LinkClassBrankDal pkgDal)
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
        /// Any key other than "" replaces the DAL's default connection before the unfiltered read.
        /// </summary>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            var dal = new LinkClassBrankDal();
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
