/*
 * Merges the package's industries into the local table in one transaction. New ones are inserted,
 * and existing ones are updated with a count change taken from the local products. The count comes
 * from dtProduct, which ImportDB reads before products are replaced.
 */
using System;
using System.Data;
using Galrarix.B.Offline.BLL;
using Galrarix.B.DAL;
using System.Linq;


namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入PkgIndustry
    /// </summary>
    public class ImportPkgIndustry:ImportBaseClass
    {
        public void ImportIndustry(int comPId,DataTable dtProduct)
        {
            DataTable dtNew = PkgIndustryBll.GetAllIndustrys(ConectKey);
            // dtOld reads the local industries under the empty key but is not used below.
            DataTable dtOld = PkgIndustryBll.GetAllIndustrys("");
            
            // With no package industries this returns before the transaction is opened.
            if (dtNew.Rows.Count==0)
                return;
            PkgIndustryDal pkgId=new PkgIndustryDal();
            //开启事务
            pkgId.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    int id = int.Parse(dr["Id"].ToString());
                    string indPath = dr["IndPath"].ToString();
                    //检查是否已存在
                    if (PkgIndustryBll.IsExist(id, pkgId))
                    {
                        // A product counts when its IndPath equals the path, or starts with it
                        // followed by "_". For "3_7", the paths "3_7" and "3_7_2" count, while
                        // "3_70" and "3" do not.
                        int count = GetLocalIndustry(dtProduct, indPath);
                        // The count is passed negated, as ImportPkgClass does for categories.
                        PkgIndustryBll.Update(dr, -count, pkgId);
                    }
                    else
                        PkgIndustryBll.InsertNewData(dr, pkgId);
                }
                pkgId.CommitCommand();

            }
            catch (Exception ex)
            {
                pkgId.RollbackCommand();
                throw;
            }
        }

        /// <summary>
        /// 统计本地产品中该行业路径下的数量
        /// </summary>
        /// <param name="dtPkg"></param>
        /// <param name="IndPath"></param>
        /// <returns></returns>
        public int GetLocalIndustry(DataTable dtPkg,string IndPath)
        {
           // dtPkg must hold a string IndPath column; a null path throws.
           return dtPkg.AsEnumerable().Where(r => r.Field<string>("IndPath").Length > IndPath.Length && r.Field<string>("IndPath").Substring(0, IndPath.Length) == IndPath &&
              r.Field<string>("IndPath").Substring(IndPath.Length, 1) == "_" || r.Field<string>("IndPath")==IndPath).Count();
        }
    }
}
