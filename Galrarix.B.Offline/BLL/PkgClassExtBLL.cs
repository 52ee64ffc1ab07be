/*
 * Maps PkgClassExtDAL rows to PkgClassExtObj groups and forwards row writes. Lookups by company
 * and by ID share one static DAL, so they always use its default connection. IsExist, Update,
 * InsertNewData and Delete use the caller's DAL, and GetAllObj reads through a DAL for a given
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
using Galrarix.B.Model;
namespace Galrarix.B.Offline.BLL
{
    public class PkgClassExtBLL
    {
        static Galrarix.B.DAL.PkgClassExtDAL dal = new Galrarix.B.DAL.PkgClassExtDAL();
        public static List<BaseGroup> GetListPkgClassExtByCompId(int compId)
        {
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("CompID", compId, OperateChar.equal);

            // Filters on CompID, and the list keeps the SortID descending order.
            return ConvertToList(dal.GetList("*", "SortID desc", new SearchParameter[] { searchId }));
        }
        /// <summary>
        /// Rows are not deduplicated here; each row of the first table becomes one object, and ds
        /// must be non-null.
        /// </summary>
        public static List<BaseGroup> ConvertToList(DataSet ds)
        {
            List<BaseGroup> lstBaseLeaf = new List<BaseGroup>();
            if (ds.Tables.Count <= 0)
            {
                return lstBaseLeaf;
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return lstBaseLeaf;
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                lstBaseLeaf.Add(InitialObject(dr));
            }
            return lstBaseLeaf;
        }
        public static PkgClassExtObj InitialObject(DataRow dr)
        {
            PkgClassExtObj obj = new PkgClassExtObj();
            // ID, PID and CompID must hold integer text, because a DBNull converts to "" and
            // int.Parse throws FormatException. "Spath" still finds an SPath column, since DataRow
            // lookup falls back to a case-insensitive match.
            obj.ID = int.Parse(dr["ID"].ToString());
            obj.ParentID = int.Parse(dr["PID"].ToString());
            obj.Name = dr["SName"].ToString();
            obj.SPath = dr["Spath"].ToString();
            obj.CompID = int.Parse(dr["CompID"].ToString());
            return obj;
        }

        public static PkgClassExtObj GetPkgClassExtObjById(int id)
        {
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);

            var lstobj = ConvertToList(dal.GetList("*", "SortID desc", new SearchParameter[] { searchId }));
            if (lstobj.Count == 0)
            {
                return null;
            }

            // ConvertToList builds only PkgClassExtObj, so the as cast succeeds.
            return lstobj[0] as PkgClassExtObj;
        }

        public static bool IsExist(int id, Galrarix.B.DAL.PkgClassExtDAL dal)
        {
            return dal.IsExist(id);
        }
        public static void Update(DataRow dr, Galrarix.B.DAL.PkgClassExtDAL dal)
        {

            dal.Update(dr);
        }
        public static void InsertNewData(DataRow dr, Galrarix.B.DAL.PkgClassExtDAL dal)
        {

            dal.InsertNew(dr);
        }

        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            var dal = new Galrarix.B.DAL.PkgClassExtDAL();
            if (strConKey != "")
            {
                dal.ConnectionKeyExt = strConKey;
            }
            dal.ConnectionKeyExt = strConKey;
            DataSet ds = dal.GetList(null);
            // A null DataSet or one with no tables gives an empty table.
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

        public static void Delete(int id, Galrarix.B.DAL.PkgClassExtDAL dal)
        {
            dal.Delete(id);
        }
    }
}
