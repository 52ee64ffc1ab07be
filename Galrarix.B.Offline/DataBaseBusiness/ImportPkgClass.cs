/*
 * Copies every package category from the import source into the target database in one
 * transaction. Categories already in the target are updated, with their package count adjusted by
 * how many of the given products sit at or under the category's path. New categories are inserted
 * unchanged, and any failure rolls back all category writes and rethrows.
 */
using System;
using System.Data;
using System.Linq;
using Galrarix.B.Offline.BLL;
using Galrarix.B.DAL;
using Galrarix.Data;

namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入PkgClass
    /// </summary>
    public class ImportPkgClass:ImportBaseClass
    {
        /// <summary>
        /// 把data拷贝到targetDataBase
        /// </summary>
        /// <returns></returns>
        public bool ImportPkgCls(int compId,DataTable dtPrk)
        {
            // This read goes through ConectKey, so that key must be set first. An empty source
            // gives an empty table; the loop then writes nothing and the method commits and
            // returns true.
            DataTable dtImport=GetImportAllPkgClass();
           
            PkgClassDAL pkgClassDal=new PkgClassDAL();
            PkgClassDAL pkgWriteClassDal = new PkgClassDAL();
            //开启事务
            pkgWriteClassDal.BeginCommand();
            
            try
            {
                foreach (DataRow dr in dtImport.Rows)
                {
                    string cPath = dr["CPath"].ToString();
                     // For example, with CPath 01 and products at 01, 01_03 and 02, the count is
                     // 2.
                     int count = GetChildrenCount(cPath, dtPrk);
                    //检查是否已存在
                    if (PkgClassBLL.IsExist(int.Parse(dr["Id"].ToString()), pkgWriteClassDal))
                    {
                        // Existing categories are saved with the package count minus the count for
                        // this path in dtPrk (Update adds the change to the row's count).
                        PkgClassBLL.Update(dr, -count, pkgWriteClassDal);
                    }
                    else
                    {
                        pkgWriteClassDal.InsertNew(dr);
                    }
                }
                pkgWriteClassDal.CommitCommand();

            }
            catch (Exception ex)
            {
                pkgWriteClassDal.RollbackCommand();
                throw;
            }
            return true;
        }

        /// <summary>
        /// 按照Id获取分类数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="pkgClsId"></param>
        /// <returns></returns>
        private DataRow GetPkgClassById(DataTable dt,int pkgClsId)
        {
            // Returns the first row with a matching Id, or null. Field<int> requires the Id column
            // to hold int values.
            return dt.AsEnumerable().Where(r => r.Field<int>("Id") == pkgClsId).FirstOrDefault();
        }
        /// <summary>
        /// 统计分类路径下的产品数量
        /// </summary>
        /// <param name="strCPath"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private int GetChildrenCount(string strCPath,DataTable dt)
        {
            // A product counts when its CPath equals strCPath or continues it after an underscore.
            // With strCPath 01, both 01 and 01_03 count, but 010 and 02 do not. Because && binds
            // tighter than ||, the equality test stands alone.
            return dt.AsEnumerable().Where(r => r.Field<string>("CPath").Length> strCPath.Length && r.Field<string>("CPath").Substring(0,strCPath.Length)== strCPath &&
             r.Field<string>("CPath").Substring(strCPath.Length, 1) == "_" ||  r.Field<string>("CPath") == strCPath).Count();
        }
        /// <summary>
        /// 获取导入
        /// </summary>
        /// <returns></returns>
        private DataTable GetImportAllPkgClass()
        {
           DataTable dtNew = new DataTable();
           PkgClassDAL pkgClassDal = new PkgClassDAL();
           // Makes this DAL read through the import connection key rather than its default
           // connection.
           pkgClassDal.ConnectionKeyExt = ConectKey;
           DataSet dt = pkgClassDal.GetList(null, new SearchParameter[] { });
           // A null result, a result with no tables or an empty first table all become an empty
           // table, so the caller's loop runs zero times.
           if (dt == null)
               return dtNew;
           if (dt.Tables.Count <= 0)
               return dtNew;
           if (dt.Tables[0].Rows.Count <= 0)
               return dtNew;
           return dt.Tables[0];
        }

    }
}
