/*
 * Copies link tables, pictures, properties, SKUs and products from the package database into the
 * local database. Each method reads every row of its table through ConectKey and returns when
 * there are none. Otherwise it opens a transaction on a new DAL object, updates each row whose key
 * already exists or inserts it, and commits once at the end; any exception rolls that table back
 * and is rethrown. ConectKey must be set before any call, as ImportDB does. The methods share
 * nothing else, so each table commits on its own, and an earlier table stays written when a later
 * one fails.
 */
using System;
using Galrarix.B.Offline.BLL;
using Galrarix.B.DAL;
using System.Data;

namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入关联及产品数据
    /// </summary>
    public class ImportLinkBrankIndustry:ImportBaseClass
    {
        /// <summary>
        /// Every link table below follows one pattern: read all rows from the package, return at
        /// once when there are none, then add or update each row by Id in one transaction.
        /// </summary>
        public void  ImportLinkData()
        {
            // Only this read uses ConectKey; hotDAL is created without a key, and every existence
            // check and write for this table goes through it.
            DataTable dtNew=LinkBrankIndustryBll.GetAllObj(ConectKey);
            // An empty package table returns before BeginCommand, so no transaction is opened and
            // nothing needs rolling back.
            if (dtNew.Rows.Count <= 0)
                return;
            LinkBrankIndustryDal hotDAL = new LinkBrankIndustryDal();
	 	//开启事务
            hotDAL.BeginCommand();
            // BeginCommand runs outside the try, so a failure to open the transaction is thrown
            // without a rollback call.
            try
            {
                // A row whose Id is not an int throws here, which rolls back the whole table.
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (LinkBrankIndustryBll.IsExist(int.Parse(dr["Id"].ToString()), hotDAL))
                    {
                        // Both branches take hotDAL, so every update and insert joins the one
                        // transaction that CommitCommand or RollbackCommand ends.
                        LinkBrankIndustryBll.Update(dr, hotDAL);
                    }
                    else
                    {
                        LinkBrankIndustryBll.InsertNewData(dr, hotDAL);
                    }
                }
                // Reached only after every row succeeded, so the table is written in full or not
                // at all.
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                // The error is passed on, so ImportDB stops and reports the import as failed.
                hotDAL.RollbackCommand();
                // A bare throw passes on the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// 导入LinkClassBrank
        /// </summary>
        public void ImportLinkClassBrank()
        {
            // Same read, check and write steps as ImportLinkData. For example, package Ids 1, 2
            // and 3, with only Id 2 found by IsExist, give one Update and two InsertNewData calls,
            // then one commit.
            DataTable dtNew = LinkClassBrankBll.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            LinkClassBrankDal hotDAL = new LinkClassBrankDal();
            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (LinkClassBrankBll.IsExist(int.Parse(dr["Id"].ToString()), hotDAL))
                    {
                        LinkClassBrankBll.Update(dr, hotDAL);
                    }
                    else
                    {
                        LinkClassBrankBll.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }


        /// <summary>
        /// 导入LinkClassIndustry
        /// </summary>
        public void ImportLinkClassIndustry()
        {
            // Same pattern again; a non-int Id in any row rolls back every row of this table.
            DataTable dtNew = LinkClassIndustryBll.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            LinkClassIndustryDal hotDAL = new LinkClassIndustryDal();
            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (LinkClassIndustryBll.IsExist(int.Parse(dr["Id"].ToString()), hotDAL))
                    {
                        LinkClassIndustryBll.Update(dr, hotDAL);
                    }
                    else
                    {
                        LinkClassIndustryBll.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }

        /// <summary>
        /// 导入PkgBrank
        /// </summary>
        public void ImportPkgBrank()
        {
            // Same pattern for brands, keyed by the int Id column.
            DataTable dtNew = PkgBrankBll.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            PkgBrankDal hotDAL = new PkgBrankDal();
            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (PkgBrankBll.IsExist(int.Parse(dr["Id"].ToString()), hotDAL))
                    {
                        PkgBrankBll.Update(dr, hotDAL);
                    }
                    else
                    {
                        PkgBrankBll.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }

        /// <summary>
        /// 导入ClassExt
        /// </summary>
        public void ImportPkgClassExt()
        {
            // Same pattern for category extensions, keyed by the int Id column.
            DataTable dtNew = PkgClassExtBLL.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            PkgClassExtDAL hotDAL = new PkgClassExtDAL();
            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (PkgClassExtBLL.IsExist(int.Parse(dr["Id"].ToString()), hotDAL))
                    {
                        PkgClassExtBLL.Update(dr, hotDAL);
                    }
                    else
                    {
                        PkgClassExtBLL.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }


        /// <summary>
        /// 导入产品信息PkyPackage
        /// </summary>
        /// <param name="compId"></param>
        public void ImportPkgInfo(int compId)
        {
            // Products are the one table here keyed by the ProdID string, so no Id is parsed as an
            // int in this loop.
            DataTable dtNew = ProductBLL.GetAllObj(ConectKey);
            // With no product rows in the package this returns before the delete, so the company's
            // local products stay as they were.
            if (dtNew.Rows.Count <= 0)
                return;
            ProductDAL hotDAL = new ProductDAL();
            //开启事务
            hotDAL.BeginCommand();
            try
            {
                //导入之前先进行删除相关的数据
                if (compId > 0)
                {
                   // This company's products are deleted inside the transaction, so a failed insert
                   // below rolls the delete back too.
                   ProductBLL.Delete(compId, hotDAL);
                   
                }
                // When compId is zero nothing is deleted first, and each row is only matched by
                // ProdID. ImportDB passes its own parsed id, and ImportCoInfo's change to its copy
                // does not reach it, since an int is passed by value; so a package whose id parses
                // to 0 deletes nothing.
                foreach (DataRow dr in dtNew.Rows)
                {
                    //检查是否已存在
                    if (ProductBLL.IsExist(dr["ProdID"].ToString(), hotDAL))
                    {
                        ProductBLL.Update(dr, hotDAL);
                    }
                    else
                    {
                        ProductBLL.InsertNewData(dr, hotDAL);
                    }
                }
                // One commit covers the delete and every row written after it.
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }
        /// <summary>
        /// 导入产品PkyPackagePicture
        /// </summary>
        public void ImportPkgInfoPicture( )
        {

            DataTable dtNew = ProductPictureBLL.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            ProductPictureDAL hotDAL = new ProductPictureDAL();

            //开启事务
            hotDAL.BeginCommand();
            try
            {
                // Pictures are keyed by the int Id column; a row with a non-int Id throws and
                // rolls back all pictures.
                foreach (DataRow dr in dtNew.Rows)
                {
                    // prodId is read but the match uses Id only.
                    int id = int.Parse(dr["Id"].ToString());
                    string prodId = dr["ProdID"].ToString();
                    //检查是否已存在
                    if (ProductPictureBLL.IsExist(id, hotDAL))
                    {
                        ProductPictureBLL.Update(dr, hotDAL);
                    }
                    else
                    {
                        ProductPictureBLL.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }

        /// <summary>
        /// 导入产品Pry_PackagePro
        /// </summary>
        public void ImportProductPro()
        {
            DataTable dtNew = ProductProBLL.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            ProductProDAL hotDAL = new ProductProDAL();

            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    // Properties are keyed by the int Id as well; one bad Id rolls back every
                    // property row.
                    int id = int.Parse(dr["Id"].ToString());
                    string prodId = dr["ProdID"].ToString();
                    //检查是否已存在
                    if (ProductProBLL.IsExist(id, hotDAL))
                    {
                        ProductProBLL.Update(dr, hotDAL);
                    }
                    else
                    {
                        ProductProBLL.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }
        /// <summary>
        /// 导入产品Pry_PackageSku
        /// </summary>
        public void ImportProductStu()
        {
            DataTable dtNew = ProductStuBLL.GetAllObj(ConectKey);
            if (dtNew.Rows.Count <= 0)
                return;
            ProductSkuDAL hotDAL = new ProductSkuDAL();

            //开启事务
            hotDAL.BeginCommand();
            try
            {
                foreach (DataRow dr in dtNew.Rows)
                {
                    // SKUs are matched by the SkuID and ProdID pair.
                    string skuId = dr["SkuID"].ToString();
                    // Both keys are read as strings, so no parse error can come from them here.
                    string prodId = dr["ProdID"].ToString();

                    //检查是否已存在
                    if (ProductStuBLL.IsExist(skuId, prodId, hotDAL))
                    {
                        ProductStuBLL.Update(dr, hotDAL);
                    }
                    else
                    {
                        ProductStuBLL.InsertNewData(dr, hotDAL);
                    }
                }
                hotDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                hotDAL.RollbackCommand();
                throw;
            }
        }
       

    }
}
