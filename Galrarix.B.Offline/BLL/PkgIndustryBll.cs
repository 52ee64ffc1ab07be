/*
 * Wraps PkgIndustryDal for reading, checking, inserting and updating industry rows held as
 * DataRows. Only GetAllIndustrys creates its own DAL. The other methods work on a DAL passed in by
 * the caller, so one instance and its connection key can serve a series of IsExist, InsertNewData
 * and Update calls.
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
    public class PkgIndustryBll
    {
        /// <summary>
        /// 获取当前公司行业信息集合
        /// </summary>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetAllIndustrys(string strConKey = "")
        {
            DataTable dt = new DataTable();
            PkgIndustryDal dalPkgIndustry = new PkgIndustryDal();
            // An empty key leaves ConnectionKeyExt as the DAL set it. A null DataSet, or one with
            // no tables, yields an empty DataTable rather than null.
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
        /// 检测再本地是否存在此ID的行业信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsExist(int id,PkgIndustryDal pkgDal)
        {
            return pkgDal.IsExist(id);
        }
        public static void Update(DataRow dr,int nCount,PkgIndustryDal dal)
        {

           // Adds nCount to the row's stored ProdCount before saving, so 5 with nCount -2 becomes
           // 3. A DBNull count reads as "", and int.Parse then throws FormatException.
           int n= int.Parse(dr["ProdCount"].ToString());
           n += nCount;
           dr["ProdCount"] = n;
           dal.Update(dr);
        }
        /// <summary>
        /// 插入新记录
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dal"></param>
        public static void InsertNewData(DataRow dr, PkgIndustryDal dal)
        {
           
            dal.InsertNew(dr);
        }
    }
}
