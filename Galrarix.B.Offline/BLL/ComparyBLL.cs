/*
 * Reads companies for the offline client and passes company rows through to the company DAL. The
 * class queries look up a class's CPath with PkgClassBLL and format it into one of two SQL
 * templates over viewcompanyclass. They run the SQL through viewCompanyClassDAL, and ConvertToList
 * and InitialCompanyObj turn each distinct row into a CompanyObj. Single-company reads, existence
 * checks, updates and inserts go through CompanyDAL. Overloads that take a DAL let the caller
 * reuse one instance and its ConnectionKeyExt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;
namespace Galrarix.B.Offline.BLL
{
    public class ComparyBLL
    {
        /// <summary>
        /// {0} is the class CPath and {1} is its length plus one. A row matches when its CPath
        /// equals the path or starts with the path followed by '_'. For CPath "01", {1} is 3, so
        /// substr(CPath,1,3) must equal '01_', and "01_05" matches. Grouping by compName and
        /// keeping max(id) leaves one row per company name, with the highest id winning.
        /// </summary>
        static string strSql = "select * from co_info where id in(select max(id) from viewcompanyclass as a where (CPath like '{0}' or substr(CPath,1,{1}) in('{0}_') ) group by compName) order by RandID desc";
        /// <summary>
        /// Same match as strSql plus a substring filter on compName; {2} sits inside '%...%' and
        /// must already have its single quotes doubled.
        /// </summary>
        static string strSqlName = "select * from co_info where id in(select max(id) from viewcompanyclass as a where (CPath like '{0}' or substr(CPath,1,{1}) in ('{0}_')) and compName like '%{2}%' group by compName) order by RandID desc";
     

        /// <summary>
        /// 根据类别ID  获取企业列表
        /// </summary>
        public static List<BaseLeaf> GetListCompanyObjByClassId(int cid)
        {
            // An unknown class ID gives an empty list rather than null, so callers can iterate the
            // result directly.
            var cobj = PkgClassBLL.GetPkgClassObj(cid);
            if (cobj == null)
            {
                return new List<BaseLeaf>();
            }
            var dal = new Galrarix.B.DAL.viewCompanyClassDAL();
            var strCondition = string.Format(strSql, cobj.CPath,cobj.CPath.Length+1);
            return ConvertToList(dal.GetListExecSql(strCondition));
        }
        /// <summary>
        /// ds must be non-null, because ds.Tables is read before any check; a DataSet with no
        /// tables or no rows gives an empty list.
        /// </summary>
        private static List<BaseLeaf> ConvertToList(DataSet ds)
        {
            List<BaseLeaf> lstBaseLeaf = new List<BaseLeaf>();
            if (ds.Tables.Count <= 0)
            {
                return lstBaseLeaf;
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return lstBaseLeaf;
            }

            // ToTable(true) keeps only rows that are distinct across all columns, so identical
            // rows from the view produce one object.
            foreach (DataRow dr in ds.Tables[0].DefaultView.ToTable(true).Rows)
            {
                lstBaseLeaf.Add(InitialCompanyObj(dr));
            }
            
            // Distinct uses whatever equality BaseLeaf or CompanyObj defines.
            lstBaseLeaf = lstBaseLeaf.Distinct().ToList();
            return lstBaseLeaf;
        }
        public static List<BaseLeaf> GetListCompByCompName(string strCompName, int page, int nCount, ref int nTotal, int cId)
        {
            var cobj = PkgClassBLL.GetPkgClassObj(cId);
            if (cobj == null)
            {
                return new List<BaseLeaf>();
            }
            var dal = new Galrarix.B.DAL.viewCompanyClassDAL();
            // Doubling single quotes keeps the name inside its SQL string literal; a null name
            // becomes "", which gives '%%' and matches every non-null name.
            var strSafeName = strCompName == null ? "" : strCompName.Replace("'", "''");
            var strCondition = string.Format(strSqlName, cobj.CPath, cobj.CPath.Length + 1, strSafeName);
            // page and nCount go to the DAL, and nTotal is passed by reference so the DAL can set
            // it.
            return ConvertToList(dal.GetListExecSql(strCondition, page, nCount, ref nTotal));
        }

        /// <summary>
        /// 根据类别ID 企业列表
        /// </summary>
        public static List<BaseLeaf> GetListCompanyObjByClassId(int cid, int page, int nCount, ref int nTotal)
        {
            var cobj = PkgClassBLL.GetPkgClassObj(cid);
            if (cobj == null)
            {
                return new List<BaseLeaf>();
            }
            var dal = new Galrarix.B.DAL.viewCompanyClassDAL();
            var strCondition = string.Format(strSql, cobj.CPath, cobj.CPath.Length + 1);
            return ConvertToList(dal.GetListExecSql(strCondition, page, nCount, ref nTotal));
        }
        /// <summary>
        /// 根据企业ID获取企业对象
        /// </summary>
        public static CompanyObj GetCompanyObjById(int id)
        {
            // Reads through CompanyDAL's default connection and returns null when nothing matches,
            // while the class queries return empty lists.
            Galrarix.B.DAL.CompanyDAL dal = new Galrarix.B.DAL.CompanyDAL();
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);
            var objLst = ConvertToList(dal.GetList("*", "RandID desc", new SearchParameter[] { searchId }));
            if (objLst.Count == 0)
            {
                return null;
            }
            // The cast holds because ConvertToList only adds objects built by InitialCompanyObj.
            return (CompanyObj)objLst[0];
        }
        private static CompanyObj InitialCompanyObj(DataRow dr)
        {
            // ID must parse as an int or int.Parse throws; City, District, Melvaria and CompName
            // are converted without the null test the other text columns get.
            CompanyObj cobj = new CompanyObj();
            cobj.ID = int.Parse(dr["ID"].ToString());
            cobj.Address = dr["Address"] == null ? "" : dr["Address"].ToString();
            cobj.City = dr["City"].ToString();
            cobj.District = dr["District"].ToString();
            cobj.EMail = dr["EMail"] == null ? "" : dr["EMail"].ToString();
            cobj.Fax = dr["Fax"] == null ? "" : dr["Fax"].ToString();
            cobj.MainUser = dr["MainUser"] == null ? "" : dr["MainUser"].ToString();
            cobj.MelvariaNumber = dr["Melvaria"].ToString();
            cobj.Name = dr["CompName"].ToString();
            cobj.Phone = dr["Phone"] == null ? "" : dr["Phone"].ToString();
            cobj.PostCode = dr["PostCode"] == null ? "" : dr["PostCode"].ToString();
            cobj.Province = dr["Province"] == null ? "" : dr["Province"].ToString();
            cobj.Tel = dr["Tel"] == null ? "" : dr["Tel"].ToString();
            cobj.JoinLevel = MdConvert.ToInt32(dr["JoinLevel"]);
            return cobj;
        }

        /// <summary>
        /// 根据企业ID获取企业DataTable
        /// </summary>
        public static DataTable GetCompanyById(int id,string strConKey)
        {
            // Callers get this empty table when the DAL returns null or a DataSet without tables;
            // an ID that is not found gives the query's table with zero rows instead.
            DataTable dt = new DataTable();
            Galrarix.B.DAL.CompanyDAL dal = new Galrarix.B.DAL.CompanyDAL();
            // An empty key keeps the DAL's default connection; any other value, null included, is
            // assigned to ConnectionKeyExt.
            if (strConKey != "")
            {
                dal.ConnectionKeyExt = strConKey;
            }
            List<SearchParameter> lstSearch = new List<SearchParameter>();
            SearchParameter searchId = new SearchParameter("ID", id, OperateChar.equal);
            DataSet ds = dal.GetList("*", "RandID desc", new SearchParameter[] { searchId });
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
        /// 判断企业是否存在
        /// </summary>
        public static bool IsExist(int id,string strConkey = "")
        {
            Galrarix.B.DAL.CompanyDAL dal = new Galrarix.B.DAL.CompanyDAL();
            if (strConkey != "")
            {
                dal.ConnectionKeyExt = strConkey;
            }

            return dal.IsExist(id);
        }
        /// <summary>
        /// 判断企业是否存在
        /// </summary>
        public static bool IsExist(int id, Galrarix.B.DAL.CompanyDAL dal)
        {
            // Uses the caller's DAL as it is, so that DAL's connection key decides which database
            // is checked.
            return dal.IsExist(id);
        }
        /// <summary>
        /// 通过DataRow更新企业数据
        /// </summary>
        public static void Update(DataRow dr)
        {
            Galrarix.B.DAL.CompanyDAL compDal = new Galrarix.B.DAL.CompanyDAL();
            compDal.Update(dr);
        }
        /// <summary>
        /// 通过DataRow更新企业数据
        /// </summary>
        public static void Update(DataRow dr,Galrarix.B.DAL.CompanyDAL dal)
        {

            dal.Update(dr);
        }
        /// <summary>
        /// 添加数据，通过DataRow
        /// </summary>
        public static void InsertNewData(DataRow dr)
        {
            Galrarix.B.DAL.CompanyDAL compDal = new Galrarix.B.DAL.CompanyDAL();
            compDal.InsertNew(dr);
        }
        /// <summary>
        /// 添加数据，通过DataRow
        /// </summary>
        public static void InsertNewData(DataRow dr, Galrarix.B.DAL.CompanyDAL dal)
        {
            dal.InsertNew(dr);
        }

        /// <summary>
        /// 从服务器转过来的数据包中获取企业数据
        /// </summary>
        public static DataTable GetAllData(string conkey)
        {
            Galrarix.B.DAL.CompanyDAL dal = new Galrarix.B.DAL.CompanyDAL();
            // The key is assigned here even when it is "". The result is null, not an empty table,
            // unless the DataSet holds exactly one table, so callers must check for null.
            dal.ConnectionKeyExt = conkey;
            DataSet ds = dal.GetList(null);
            if (ds != null && ds.Tables.Count == 1)
            {
                return ds.Tables[0];
            }
            return null;
        }
        
    }
}
