/*
 * Follows the same access pattern as the industry wrapper, but over PkgInfoYBDal, and each method
 * builds its own DAL instead of taking one from the caller. The listing methods return the first
 * table of the DAL's DataSet, or an empty table. IsExist, InsertNewData, Update and Delete each
 * act on one row or id. The caller decides between InsertNewData and Update itself, for example
 * from the result of IsExist.
 */
using System;
using System.Data;
using System.Linq;

using Galrarix.Data;
using Galrarix.Data.SQLite;
using Galrarix.B.DAL;
using Galrarix.B.Model;


namespace Galrarix.B.Offline.BLL
{
    public class PkgInfoYBBll
    {
        /// <summary>
        /// 获取当前公司行业信息集合
        /// </summary>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetAllIndustrys(string strConKey = "")
        {
            DataTable dt = new DataTable();
            PkgInfoYBDal dalPkgIndustry = new PkgInfoYBDal();
            if (strConKey != "")
            {
                dalPkgIndustry.ConnectionKeyExt = strConKey;
            }
            DataSet ds = dalPkgIndustry.GetList();
            if (ds == null)
            {
                return dt;
            }
            if (ds.Tables.Count <= 0)
            {
                return dt;
            }
            else
                return ds.Tables[0];

        }

        /// <summary>
        /// 检测再本地是否存在此ID的信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsExist(int id)
        {
            // This is a fresh DAL with ConnectionKeyExt unset, so the per-row methods never see a
            // key that was given to the listing methods.
            PkgInfoYBDal pkgDal = new PkgInfoYBDal();
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr, int nCount)
        {
            PkgInfoYBDal dal = new PkgInfoYBDal();
            // Increments the stored ProdCount by nCount, so 10 plus 3 saves 13. A DBNull count
            // reads as "", and int.Parse throws FormatException.
            int n = int.Parse(dr["ProdCount"].ToString());
            n += nCount;
            dr["ProdCount"] = n;
            dal.Update(dr);
          
        }
        /// <summary>
        /// 插入本地不存在的记录
        /// </summary>
        /// <param name="dr"></param>
        public static void InsertNewData(DataRow dr)
        {
            PkgInfoYBDal dal = new PkgInfoYBDal();
              dal.InsertNew(dr);
        }
        /// <summary>
        /// 根据ID删除
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(int id)
        {
            PkgInfoYBDal dal = new PkgInfoYBDal();
            dal.Delete(id);
        }

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            PkgInfoYBDal dalPkgIndustry = new PkgInfoYBDal();
            if (strConKey != "")
            {
                dalPkgIndustry.ConnectionKeyExt = strConKey;
            }
            // This assignment is unconditional, so ConnectionKeyExt ends up equal to strConKey
            // even when it is empty. GetAllIndustrys leaves it untouched in that case.
            dalPkgIndustry.ConnectionKeyExt = strConKey;
            DataSet ds = dalPkgIndustry.GetList();
            if (ds == null)
            {
                return dt;
            }
            if (ds.Tables.Count <= 0)
            {
                return dt;
            }
            else
                return ds.Tables[0];
        }
    }
}
