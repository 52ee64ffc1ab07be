/*
 * Reads and writes product SKU rows through ProductSkuDAL, filtering on SkuID and ProdID and
 * sorting by SkuID descending. The lookup methods pass the DataSet from GetList to ConvertToList,
 * which turns each row of the first table into a ProductStuObj through InitialProStu. IsExist,
 * Update, InsertNewData, Delete and DeleteAllByPkgId take a DAL from the caller, so one DAL can
 * serve a run of checks and writes. GetAllObj returns the raw table for a given connection key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galrarix.B.DAL;
using Galrarix.B.Model;
using Galrarix.Data;
using Galrarix.Data.SQLite;

namespace Galrarix.B.Offline.BLL
{
    public class ProductStuBLL
    {
        /// <summary>
        /// Returns the SKUs whose ProdID equals strPkgId, highest SkuID first, or an empty list
        /// when none match.
        /// </summary>
        public static List<Galrarix.B.Model.ProductStuObj> GetProductStuObjList(string strPkgId)
        {
            Galrarix.B.DAL.ProductSkuDAL bll = new ProductSkuDAL();
            List<SearchParameter> listSearch = new List<SearchParameter>();
            SearchParameter searchPkgid = new SearchParameter("ProdID", strPkgId);
            listSearch.Add(searchPkgid);

            DataSet ds = bll.GetList("*", " SkuID desc", listSearch);

            return ConvertToList(ds);
        }

        /// <summary>
        /// Matches on both SkuID and ProdID, so an id that belongs to another product gives null.
        /// If several rows match, the one with the highest SkuID is returned.
        /// </summary>
        public static Galrarix.B.Model.ProductStuObj GetProductStuObjById(string id,string strPkgId)
        {
            Galrarix.B.DAL.ProductSkuDAL bll = new ProductSkuDAL();
            List<SearchParameter> listSearch = new List<SearchParameter>();
            SearchParameter search = new SearchParameter("SkuID", id);
            SearchParameter searchPkgid = new SearchParameter("prodid", strPkgId);
            listSearch.Add(search);
            listSearch.Add(searchPkgid);

            DataSet ds = bll.GetList("*", " SkuID desc", listSearch);

            List<Galrarix.B.Model.ProductStuObj> list = ConvertToList(ds);

            if(list.Count==0)
            {
                return null;
            }
            return list[0];
        }

        /// <summary>
        /// Reads only the first table. A DataSet with no tables or no rows gives an empty list, not
        /// null.
        /// </summary>
        public static List<Galrarix.B.Model.ProductStuObj> ConvertToList(DataSet ds)
        {
            List<ProductStuObj> list = new List<ProductStuObj>();
            if (ds.Tables.Count <= 0)
            {
                return list;
            }
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return list;
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                list.Add(InitialProStu(dr));
            }

            return list;

        }

        /// <summary>
        /// Copies only SkuID, ProdID and SkuName, each as a string. A DBNull value becomes an empty
        /// string through ToString.
        /// </summary>
        public static ProductStuObj InitialProStu(DataRow dr)
        {
            ProductStuObj singleData = new ProductStuObj();

            singleData.ID = dr["SkuID"].ToString();
            singleData.ProdID = dr["ProdID"].ToString();            
            singleData.SkuName = dr["SkuName"].ToString();


            return singleData;

        }

        /// <summary>
        /// Returns true only when a row matches both SkuID and ProdID. A null DataSet, no tables or
        /// no rows all give false.
        /// </summary>
        public static bool IsExist(string id, string strProdId, ProductSkuDAL dal)
        {
            List<SearchParameter> listSearch = new List<SearchParameter>();
            SearchParameter search = new SearchParameter("SkuID", id);
            SearchParameter searchType = new SearchParameter("ProdID", strProdId);
            listSearch.Add(search);
            listSearch.Add(searchType);

            DataSet ds = dal.GetList("*", " SkuID desc", listSearch);
            if (ds == null)
            {
                return false;
            }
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

        public static void Update(DataRow dr, ProductSkuDAL dal)
        {
            dal.Update(dr);
        }

        public static void InsertNewData(DataRow dr, ProductSkuDAL dal)
        {
            dal.InsertNew(dr);
        }

        /// <summary>
        /// Unlike the other lookups, this passes no search parameters to GetList. A null DataSet or
        /// one with no tables gives an empty DataTable rather than null.
        /// </summary>
        public static DataTable GetAllObj(string strConKey)
        {
            DataTable dt = new DataTable();

            Galrarix.B.DAL.ProductSkuDAL bll = new ProductSkuDAL();
            if (strConKey != "")
            {
                bll.ConnectionKeyExt = strConKey;
            }
            bll.ConnectionKeyExt = strConKey;

            DataSet ds = bll.GetList((string)null, new SearchParameter[0]);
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
        /// Deletes by SkuID alone, while the lookups also match ProdID.
        /// </summary>
        public static void Delete(string id, ProductSkuDAL dal)
        {
            SearchParameter search = new SearchParameter("SkuID", id);
            dal.Delete(search);
        }
        /// <summary>
        /// Removes every SKU row of one product in a single Delete call.
        /// </summary>
        public static void DeleteAllByPkgId(string pkgId, ProductSkuDAL dal)
        {
            List<SearchParameter> list = new List<SearchParameter>();
            SearchParameter searchPkgid = new SearchParameter("ProdID", pkgId);
            list.Add(searchPkgid);
            dal.Delete(list);
        }
    }
}
