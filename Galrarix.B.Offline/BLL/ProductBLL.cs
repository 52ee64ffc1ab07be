/*
 * Loads product rows from pkg_info and turns them into ProductObj items. It also wraps ProductDAL
 * for the per-row insert, update, existence and delete steps of a local copy. Category queries
 * first fetch the category object to get its CPath or SPath, splice that path into SQL text with
 * single quotes doubled, and run it through GetListExecSql. That call is paged when a page, a size
 * and a ref total are supplied. Every list result passes through ConvertToList and InitialProduct,
 * so all list queries need the same columns. DeleteAllInfoById removes a product together with its
 * picture and SKU rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Galrarix.Data;
using Galrarix.Data.SQLite;
using Galrarix.B.DAL;
using Galrarix.B.Model;

namespace Galrarix.B.Offline.BLL
{
    /// <summary>
    /// 产品BLL
    /// </summary>
    public class ProductBLL
    {
        //根据分类获取该分类下的所有产品
        private static string strSql = "select * from pkg_info where prodid in(select max(prodid) from pkg_info where substr({0},1,{1}) in ('{2}_') or {0} like '{2}' group by Prodname order by randid desc)";
        /// <summary>
        /// 根据分类ID和产品名称来获取商品信息
        /// </summary>
        /// <param name="strProName"></param>
        /// <param name="page"></param>
        /// <param name="nCount"></param>
        /// <param name="nTotal"></param>
        /// <param name="cId"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetProductObjByProName(string strProName, int page, int nCount, ref int nTotal, int cId)
        {
            PkgClassObj pkgClassObj = PkgClassBLL.GetPkgClassObj(cId);
            // Adds a ProdName substring filter ({3}) to the shared category logic on CPath. A null
            // name becomes "", which turns '%{3}%' into '%%', and that matches every name.
            string strSql = "select * from pkg_info where prodid in(select max(prodid) from pkg_info where ProdName like '%{3}%' and (substr({0},1,{1}) in ('{2}_') or {0} like '{2}') group by Prodname order by randid desc)";
           
            ProductDAL dalPkgClass = new ProductDAL();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "CPath", pkgClassObj.CPath.Length + 1, pkgClassObj.CPath.Replace("'", "''"), (strProName ?? "").Replace("'", "''")), page, nCount, ref nTotal));
        }

        /// <summary>
        /// 根据公司ID和产品名称来获取商品信息
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="strProName"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetProductObjByProALLName(int compId,string strProName)
        {
           
            // Wraps the caller's text as %text% and compares it with OperateChar.like, together
            // with an equal match on CompID. A null strProName formats as '%%'. There is no
            // grouping by ProdName here, so repeated names all come back, ordered by RandID
            // descending.
            string strSql = "%{0}%";

            ProductDAL dalPkgClass = new ProductDAL();
            List<SearchParameter> searchParameters = new List<SearchParameter>();
            SearchParameter search = new SearchParameter("ProdName", string.Format(strSql, strProName), OperateChar.like);
            SearchParameter search2 = new SearchParameter("CompID", compId, OperateChar.equal);
            searchParameters.Add(search);
            searchParameters.Add(search2);
            return ConvertToList(dalPkgClass.GetList("*", " RandID desc", searchParameters));
        }

        /// <summary>
        /// 根据分类ID和产品名称来获取商品信息
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="cid"></param>
        /// <param name="strProName"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetProductObjByProALLName(int compId, int cid,string strProName)
        {
            PkgClassExtObj pkgClassObj = PkgClassExtBLL.GetPkgClassExtObjById(cid);
            // Matches every SPath that starts with the category's path ('{2}%'), with no per-name
            // grouping. CompID is formatted as an integer and is not quoted.
            string strSql = "select * from pkg_info where CompID={0} and ProdName like '%{1}%' and SPath like '{2}%' order by RandID desc";

            ProductDAL dalPkgClass = new ProductDAL();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, compId, (strProName ?? "").Replace("'", "''"), pkgClassObj.SPath.Replace("'", "''"))));
        }

        /// <summary>
        /// 获取当前分类下商品信息
        /// </summary>
        /// <param name="cId"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetChildrenByCID(int cId)
        {
            // Both GetChildrenByCID overloads run the shared query on CPath. This overload returns
            // all matches unpaged.
            PkgClassObj pkgClassObj = PkgClassBLL.GetPkgClassObj(cId);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "CPath", pkgClassObj.CPath.Length + 1, pkgClassObj.CPath.Replace("'", "''"))));

        }
        /// <summary>
        /// 获取当前分类下商品信息
        /// </summary>
        /// <param name="cId">分类ID</param>
        /// <param name="nCount">每页显示条数</param>
        /// <param name="page">当前第几页</param>
        /// <param name="nTotal">总记录数</param>
        /// <returns></returns>
        public static List<BaseLeaf> GetChildrenByCID(int cId, int page, int nCount,ref int nTotal)
        {
            PkgClassObj pkgClassObj = PkgClassBLL.GetPkgClassObj(cId);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "CPath", pkgClassObj.CPath.Length + 1, pkgClassObj.CPath.Replace("'", "''")), page, nCount, ref nTotal));

        }

        /// <summary>
        /// 根据分类ID来获取商品信息
        /// </summary>
        /// <param name="cId"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetChildrenByCExtId(int cId)
        {
            // The CExtId variants run the same query over SPath, taking the path from
            // PkgClassExtBLL instead of PkgClassBLL.
            PkgClassExtObj pkgClassObj = PkgClassExtBLL.GetPkgClassExtObjById(cId);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "SPath", pkgClassObj.SPath.Length + 1, pkgClassObj.SPath.Replace("'", "''"))));

        }
        /// <summary>
        ///  根据分类ID来获取商品信息
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="page">当前几页</param>
        /// <param name="nCount">每页显示数</param>
        /// <param name="nTotal">总记录数</param>
        /// <returns></returns>

        public static List<BaseLeaf> GetChildrenByCExtId(int cId, int page, int nCount, ref int nTotal)
        {
            PkgClassExtObj pkgClassObj = PkgClassExtBLL.GetPkgClassExtObjById(cId);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "SPath", pkgClassObj.SPath.Length + 1, pkgClassObj.SPath.Replace("'", "''")), page, nCount, ref nTotal));

        }


        /// <summary>
        /// 根据分类ID  组合搜索商品信息-------分页
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="page"></param>
        /// <param name="nCount"></param>
        /// <param name="nTotal"></param>
        /// <param name="proname"></param>
        /// <param name="compid"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetProductByIDSearch(int cId, int page, int nCount, ref int nTotal,string proname,int compid)
        {
            // The placeholder order differs from the shared query: {0} is the escaped name, {1}
            // the SPath length plus one, {2} the escaped path and {3} the company id. The path
            // column is fixed to SPath.
            string strSql = "select * from pkg_info where prodid in(select max(prodid) from pkg_info where ProdName like '%{0}%' and CompID={3} and (substr(SPath,1,{1}) in ('{2}_') or SPath like '{2}') group by Prodname order by randid desc)";
           
            PkgClassExtObj pkgClassObj = PkgClassExtBLL.GetPkgClassExtObjById(cId);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, (proname ?? "").Replace("'", "''"), pkgClassObj.SPath.Length + 1, pkgClassObj.SPath.Replace("'", "''"),compid), page, nCount, ref nTotal));
        }

        /// <summary>
        /// 无分类ID  组合搜索商品信息-------分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="nCount"></param>
        /// <param name="nTotal"></param>
        /// <param name="proname"></param>
        /// <param name="compid"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetProductNoIDSearch(int page, int nCount, ref int nTotal, string proname, int compid)
        {
            // Filters on name and company only, still collapsed to the highest prodid per
            // ProdName.
            string strSql = "select * from pkg_info where prodid in(select max(prodid) from pkg_info where ProdName like '%{0}%' and CompID={1} group by Prodname order by randid desc)";

            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, (proname ?? "").Replace("'", "''"),  compid), page, nCount, ref nTotal));
        }

        /// <summary>
        /// 获取当前分类下的前4条信息
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetChildrenTop4ByCExtId(int cid)
        {
            PkgClassExtObj pkgClassObj = PkgClassExtBLL.GetPkgClassExtObjById(cid);
            ProductDAL dalPkgClass = new ProductDAL();
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            // Unlike the other category lookups, this method returns an empty list for a missing
            // category before SPath is read.
            if (pkgClassObj == null)
            {
                return listReturn;
            }
            // n only fills the ref parameter. The call passes page 0 and size 4, and the total
            // written back to n is discarded.
            int n = -1;
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "SPath", pkgClassObj.SPath.Length + 1, pkgClassObj.SPath.Replace("'", "''")),0,4, ref n));
        }

        /// <summary>
        /// 根据CompID获取商品信息---分页
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="nCount"></param>
        /// <param name="page"></param>
        /// <param name="nTotal"></param>
        /// <returns></returns>
        public static List<BaseLeaf> GetChildrenByCompID(int compId, int page, int nCount, ref int nTotal)
        {
          
            ProductDAL dalPkgClass = new ProductDAL();
            // Reuses the shared query with CompID as the column. For compId 37, {1} is 3, giving
            // substr(CompID,1,3) in ('37_') or CompID like '37'. A row whose CompID text is
            // exactly '37' matches through the LIKE branch, and each ProdName still appears once.
            return ConvertToList(dalPkgClass.GetListExecSql(string.Format(strSql, "CompID", compId.ToString().Length + 1, compId), page, nCount, ref nTotal));

        }

        /// <summary>
        /// 将数据库对象装载到 返回的集合里
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private static List<BaseLeaf> ConvertToList(DataSet ds)
        {
            List<BaseLeaf> listReturn = new List<BaseLeaf>();
            // ds must not be null. A DataSet with no tables yields an empty list. Otherwise each
            // row of the first table becomes one ProductObj, in row order.
            if (ds.Tables.Count == 0)
            {
                return listReturn;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                listReturn.Add(InitialProduct(dr));
            }
            return listReturn;
        }

        /// <summary>
        /// 根据ID 获取产品对象
        /// </summary>
        /// <param name="id"></param>
        /// <param name="conKey"></param>
        /// <returns></returns>
        public static ProductObj GetProductObjById(string id,string conKey="")
        {
            ProductDAL dalACompCert = new ProductDAL();
            if (conKey != "")
            {
                dalACompCert.ConnectionKeyExt = conKey;
            }
            List<SearchParameter> searchParameters = new List<SearchParameter>();
            SearchParameter search = new SearchParameter("ProdID", id, OperateChar.equal);
            searchParameters.Add(search);
            // The filter is an explicit equal on ProdID. When several rows match, the first one in
            // RandID descending order is used.
            DataSet ds = dalACompCert.GetList("*", " RandID desc", searchParameters);
            // No table or no row means no product, which is reported as null rather than as an
            // empty object.
            if (ds.Tables.Count <= 0)
            {
                return null;
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return null;
            }
            return InitialProduct(ds.Tables[0].Rows[0]);

        }

        /// <summary>
        /// Copies the columns that every product list needs. CID and CompID go through int.Parse,
        /// so a DBNull (ToString gives "") or non-integer text throws FormatException and aborts
        /// the whole list. GroupID receives CompID, and HasWX is true only for the exact text "1".
        /// </summary>
        private static ProductObj InitialProduct(DataRow dr)
        {
            ProductObj productObj = new ProductObj();
            productObj.ID =dr["ProdID"].ToString();
            productObj.Name = dr["ProdName"].ToString();
            
            productObj.CID = int.Parse(dr["CID"].ToString());
            productObj.GroupID = int.Parse(dr["CompID"].ToString());
            productObj.PromoteName = dr["PromoteName"].ToString();
             productObj.ProdBrief =dr["ProdBrief"].ToString();
             productObj.HasWX = (dr["HasWX"].ToString() == "1" ? true : false);
            return productObj;
        }


        /// <summary>
        /// 根据CompID 获取产品信息
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="conKey"></param>
        /// <returns></returns>
        public static DataTable GetProductListByCompId(int compId,string conKey="")
        {
            DataTable dt = new DataTable();
            ProductDAL dalProduct = new ProductDAL();
            if (conKey != "")
            {
                dalProduct.ConnectionKeyExt = conKey;
            }
            List<SearchParameter> listPar = new List<SearchParameter>();
            // Uses the two-argument SearchParameter, so the operator is left to that constructor's
            // default.
            SearchParameter parameter = new SearchParameter("CompID", compId);
            listPar.Add(parameter);
            DataSet ds = dalProduct.GetList("*", " RandID desc", listPar);
            // A null DataSet or one with no tables gives an empty DataTable, so the return value
            // is never null.
            if (ds == null)
            {
                return dt;
            }
            if (ds.Tables.Count == 0)
            {
                return dt;
            }
            else
                return ds.Tables[0];
        }


        /// <summary>
        /// 检测再本地是否存在此ID的产品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        /// <returns></returns>
        public static bool IsExist(string id,ProductDAL dal)
        {
           
            // Runs the select through the caller's DAL and reports true when the first table has
            // at least one row. The rows themselves are discarded.
            List<SearchParameter> listPar = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("ProdID", id);
            listPar.Add(sp);
            DataSet ds = dal.GetList("*", " RandID desc", listPar);
            if (ds.Tables.Count <= 0)
            {
                return false; 
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return false;
            }
            return true;
        }
        public static void Update(DataRow dr, ProductDAL dal)
        {
            dal.Update(dr);
        }
        /// <summary>
        /// 插入新记录
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dal"></param>
        public static void InsertNewData(DataRow dr, ProductDAL dal)
        {
            dal.InsertNew(dr);
        }

        /// <summary>
        /// 读取所有产品
        /// </summary>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            // Reads every product row with no filter, applying the connection key only when it is
            // non-empty.
            ProductDAL dalPkgIndustry = new ProductDAL();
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
        /// 根据ID 删除产品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        public static void Delete(string id,ProductDAL dal)
        {
            // The overload is chosen by argument type. A string id removes rows filtered on
            // ProdID, while the int overload further down removes every row filtered on CompID.
            SearchParameter sp = new SearchParameter("ProdID", id);
            dal.Delete(sp); 
        }

        /// <summary>
        /// 根据产品ID 读取产品信息
        /// </summary>
        /// <param name="prkId"></param>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetProductInfo(string prkId,string strConKey)
        {
            // Returns the matching rows as a raw DataTable rather than a ProductObj, with the same
            // empty-table fallbacks as GetAllObj.
            DataTable dt = new DataTable();
            ProductDAL dalProd = new ProductDAL();
            if (strConKey != "")
            {
                dalProd.ConnectionKeyExt = strConKey;
            }
            List<SearchParameter> listPar = new List<SearchParameter>();
            SearchParameter Par = new SearchParameter("ProdID",prkId);
            listPar.Add(Par);
            DataSet ds = dalProd.GetList("*", " RandID desc", listPar);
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
    /// 根据公司ID 删除本地产品
    /// </summary>
    /// <param name="compId"></param>
    /// <param name="dal"></param>
        public static void Delete(int compId, ProductDAL dal)
        {
            List<SearchParameter> listPar = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("CompID", compId);
            listPar.Add(sp);
            dal.Delete(listPar);
        }
        /// <summary>
        /// 根据Id 删除信息
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteAllInfoById(string id)
        {
            // No connection key is set on any of the three DALs created here.
            ProductDAL p = new ProductDAL();
            List<SearchParameter> searchPars = new List<SearchParameter>();
            SearchParameter search = new SearchParameter("ProdID", id);
            searchPars.Add(search);

            // The same ProdID filter list is reused for the product, picture and SKU tables. The
            // deletes run in that order, and an exception in one stops the ones after it.
            p.Delete(searchPars);

            ProductPictureDAL productPicDAl = new ProductPictureDAL();
            productPicDAl.Delete(searchPars);
            ProductSkuDAL productSkuDAL = new ProductSkuDAL();
            productSkuDAL.Delete(searchPars);

        }  
    }
}
