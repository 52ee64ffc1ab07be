/*
 * Loads product property rows (name/value pairs tied to a product and an SKU). MakeJSSC pivots
 * them into a DataTable with one row per SKU and one column per distinct property. MakeTableColumn
 * must run first, because it creates the columns and fills the caller's dictionary that maps each
 * generated column name back to a property name; MakeData then reads both. The rest wraps
 * ProductProDAL for listing, existence checks, inserts, updates and deletes, mostly through a DAL
 * the caller supplies.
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
    /// 产品参数大全BLL  ProductProBLL
    /// </summary>
    public class ProductProBLL
    {
        /// <summary>
        /// dicColumnInfor is an output and must not already hold keys such as column1, or
        /// Dictionary.Add throws ArgumentException. Example: SKU A has Color=Red and Size="", and
        /// SKU B has Color=Blue. If the comparer keeps one entry per name, the columns are column0,
        /// SkuName, column1 (Color) and column2 (Size). The rows are then A, A's name, Red, — and
        /// B, B's name, Blue, —.
        /// </summary>
        public static DataTable MakeJSSC(List<ProductProObj> lst, List<ProductStuObj> lstProductStu, Dictionary<string, string> dicColumnInfor)
        {
            DataTable dt = new DataTable();
            MakeTableColumn(lst, dt, dicColumnInfor);
            MakeData(lst, lstProductStu, dt, dicColumnInfor);
            return dt;
        }

        private static void MakeData(List<ProductProObj> lst, List<ProductStuObj> lstProductStu, DataTable dt, Dictionary<string, string> dicColumnInfor)
        {

            foreach (var stuObj in lstProductStu)
            {
                // SKUs with no matching property rows are skipped entirely, so the table can have
                // fewer rows than lstProductStu.
                List<ProductProObj> temlist = lst
                                           .Where(item => item.SkuID == stuObj.ID)
                                           .ToList();
                if (temlist.Count > 0)
                {
                    DataRow dr = dt.NewRow();
                    dr["column0"] = stuObj.ID;
                    dr["SkuName"] = stuObj.SkuName;

                    foreach (DataColumn dc in dt.Columns)
                    {
                        string strColumnName = dc.ColumnName;
                        if (strColumnName != "column0" && strColumnName != "SkuName")
                        {

                            // Every column other than column0 and SkuName must have a dictionary
                            // entry, or the indexer throws KeyNotFoundException. For this SKU, the
                            // first property with the mapped name supplies the cell.
                            string strDcNameTemp = dicColumnInfor[strColumnName];
                            ProductProObj temp = temlist.Where(item => item.ProName == strDcNameTemp).FirstOrDefault();
                            // A missing property and a value that is blank after trimming both
                            // show as the dash placeholder, so no property cell is left empty.
                            if (temp == null)
                            {
                                dr[strColumnName] ="—";
                            }
                            else
                            {
                                if (temp.ProValue.Trim() == "")
                                {
                                    dr[strColumnName] = "—";
                                }
                                else
                                    dr[strColumnName] = temp.ProValue;
                            }

                        }
                    }
                    dt.Rows.Add(dr);
                }
            }

        }

        private static void MakeTableColumn(List<ProductProObj> lst, DataTable dt, Dictionary<string, string> dicColumnInfor)
        {

            // ProductProDistinct decides which entries count as the same. Columns follow the order
            // Distinct yields them. Numbering starts at 1 because column0 holds the SKU id, and
            // columns are added untyped, so every cell holds a string.
            IEnumerable<ProductProObj> iEnumble = lst.Distinct(new ProductProObjDistinct());
            int n = 1;
            string strColumn = "column{0}";
            dt.Columns.Add(string.Format(strColumn, 0));
            dt.Columns.Add("SkuName");
            foreach (ProductProObj obj in iEnumble)
            {
                string strColumnName = string.Format(strColumn, n);
                dt.Columns.Add(strColumnName);
                dicColumnInfor.Add(strColumnName, obj.ProName); 
                n++;

            }
        }

        /// <summary>
        /// 根据产品参数信息
        /// </summary>
        /// <param name="strPkgId">产品ID</param>
        /// <returns></returns>
        public static List<ProductProObj> GetProductProListByPkgID(string strPkgId)
        {

            ProductProDAL dalPkgClass = new ProductProDAL();
            List<SearchParameter> listPar = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("ProdID", strPkgId);
            listPar.Add(sp);
            // Rows filtered on ProdID come back highest SortID first, and MakeData's first-match
            // lookup follows that order.
            return ConvertToList(dalPkgClass.GetList("*", " SortID desc",listPar));
            
        }
        /// <summary>
        /// 转换为对象
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private static List<ProductProObj> ConvertToList(DataSet ds)
        {
            List<ProductProObj> listRe = new List<ProductProObj>();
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
                listRe.Add(InitialProObj(dr));
            }
            return listRe;
        }
        private static ProductProObj InitialProObj(DataRow dr)
        {
         
         
            // ID, ProID and SortID are parsed with int.Parse and throw on DBNull or non-integer
            // text. An empty ProValue field reads as DBNull, whose ToString() is "", so ProValue
            // comes out as an empty string.
            return new ProductProObj
                {ID=int.Parse( dr["ID"].ToString()),
                ProdID=dr["ProdID"].ToString(),
                 ProID=int.Parse(dr["ProID"].ToString()),
                 ProName=dr["ProName"].ToString(),
                 ProValue=dr["ProValue"]==null?"":dr["ProValue"].ToString(),
                 SkuID=dr["SkuID"].ToString(),
                 SortID=int.Parse(dr["SortID"].ToString())
                };
                
        }

        /// <summary>
        /// 检测再本地是否存在此ID的信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        /// <returns></returns>
        public static bool IsExist(int id, ProductProDAL dal)
        {
            return dal.IsExist(id);
        }
        public static void Update(DataRow dr, ProductProDAL dal)
        {

            dal.Update(dr);
        }
        /// <summary>
        /// 插入新记录
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dal"></param>
        public static void InsertNewData(DataRow dr, ProductProDAL dal)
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
            ProductProDAL dalPkgIndustry = new ProductProDAL();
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
        /// 根据ID 删除此产品参数大全
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dal"></param>
        public static void Delete(int id, ProductProDAL dal)
        {
            // Deletes one property row by its own id. DeleteByProductId removes every row filtered
            // on ProdID.
            dal.Delete(id);
        }

        /// <summary>
        /// 根据产品ID 删除此产品参数大全
        /// </summary>
        /// <param name="strPkgId"></param>
        /// <param name="dal"></param>
        public static void DeleteByProductId(string strPkgId, ProductProDAL dal)
        {
            List<SearchParameter> listPar = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("ProdID", strPkgId);
           
            listPar.Add(sp);
            dal.Delete(listPar);
        }

    }
}
