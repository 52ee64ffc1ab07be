/*
 * Maps product picture rows to ProductPictureObj lists and wraps ProductPictureDAL for per-row
 * existence checks, inserts, updates and deletes. Reads go through ConvertToList and
 * InitialPictureObj. The existence and write methods all take the caller's DAL, so one instance
 * can serve a whole batch. Only GetPictureByPkgId and GetAllObj create their own DAL.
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
    public class ProductPictureBLL
    {
 
        /// <summary>
        /// 根据PkgID获取商品的所有图片
        /// </summary>
        /// <param name="strPkgId"></param>
        /// <returns></returns>
        public static List<ProductPictureObj> GetPictureByPkgId(string strPkgId)
        {
            ProductPictureDAL dalPkgClass = new ProductPictureDAL();
            // Compares ProdID with OperateChar.like and adds no wildcards here. Results come back
            // highest SortID first.
            SearchParameter sp = new SearchParameter("ProdID", strPkgId, OperateChar.like);
            return ConvertToList(dalPkgClass.GetList("*", "SortID desc", sp));
        }

        /// <summary>
        /// 转换为对象
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private static List<ProductPictureObj> ConvertToList(DataSet ds)
        {
            List<ProductPictureObj> listRe = new List<ProductPictureObj>();
            // A DataSet with no tables or no rows gives an empty list, never null. ds itself must
            // not be null.
            if (ds.Tables.Count <= 0)
            {
                return listRe;
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return listRe;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                listRe.Add(InitialPictureObj(dr));
            }
            return listRe;
        }

        private static ProductPictureObj InitialPictureObj(DataRow dr)
        {
            ProductPictureObj productPictureObj = new ProductPictureObj();
            // ID and SortID go through int.Parse, so DBNull or non-integer text throws
            // FormatException. IsEntityPic is true only when EntityPicPath reads exactly "1".
            productPictureObj.Id = int.Parse(dr["ID"].ToString());
            productPictureObj.ProductId = dr["ProdID"].ToString();
            productPictureObj.SortId =int.Parse(dr["SortID"].ToString());
            if (dr["EntityPicPath"].ToString() == "1")
            {
                productPictureObj.IsEntityPic = true;
            }
            else
            {
                productPictureObj.IsEntityPic = false;
            }
            return productPictureObj;
        }

        /// <summary>
        /// 检测再本地是否存在此ID的信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        /// <returns></returns>
        public static bool IsExist(int id, ProductPictureDAL dal)
        {
            return dal.IsExist(id);
        }
        public static void Update(DataRow dr, ProductPictureDAL dal)
        {

            dal.Update(dr);
        }
        /// <summary>
        /// 插入新记录
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dal"></param>
        public static void InsertNewData(DataRow dr, ProductPictureDAL dal)
        {

            dal.InsertNew(dr);
        }
        /// <summary>
        /// 获取本地数据库的全部数据
        /// </summary>
        /// <param name="strConKey"></param>
        /// <returns></returns>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();
            ProductPictureDAL dalPkgIndustry = new ProductPictureDAL();
            if (strConKey != "")
            {
                dalPkgIndustry.ConnectionKeyExt = strConKey;
            }
            // This assignment is unconditional, so ConnectionKeyExt ends up equal to strConKey
            // even when it is empty.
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
        /// <summary>
        /// 删除产品图片
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        public static void Delete(int id, ProductPictureDAL dal)
        {
            // The int overload deletes one picture by its own id. The string overload further down
            // deletes all pictures filtered by product id.
            dal.Delete(id);
        }
        /// <summary>
        /// 根据产品ID 删除产品的图片
        /// </summary>
        /// <param name="strPkgId"></param>
        /// <param name="dal"></param>
        public static void Delete(string strPkgId, ProductPictureDAL dal)
        {
            List<SearchParameter> listPar = new List<SearchParameter>();
            // Uses the same ProdID LIKE parameter that GetPictureByPkgId reads with.
            SearchParameter sp = new SearchParameter("ProdID", strPkgId, OperateChar.like);

            listPar.Add(sp);
            dal.Delete(listPar);
        }
    }
}
