/*
 * Copies one company row from the import source into the target database inside a transaction. The
 * row is updated when its id already exists in the target and inserted otherwise.
 */
using System;
using Galrarix.B.Offline.BLL;
using Galrarix.B.DAL;
using System.Data;
namespace Galrarix.B.Offline.DataBaseBusiness
{
  public  class ImportCoInfo:ImportBaseClass
   {
      public void ImportCoInfoData(int compId)
        {
            DataTable dtCoInfo=null;
            if (compId > 0)
            {
               dtCoInfo= ComparyBLL.GetCompanyById(compId,ConectKey);

            }
            else
            {
                dtCoInfo = ComparyBLL.GetAllData(ConectKey);
            }

            // An empty source result ends the import with nothing written and no transaction
            // opened.
            if (dtCoInfo.Rows.Count <= 0)
                return;
            CompanyDAL compDAL = new CompanyDAL();
            // With compId 0 every company is read and the first row's Id is used. For example,
            // source rows with Id 12 and 15 import only 12.
            if (compId == 0)
                compId = int.Parse(dtCoInfo.Rows[0]["Id"].ToString());
            //开启事务
            compDAL.BeginCommand();
            try
            {
                //检查是否已存在
               if (ComparyBLL.IsExist(compId, ""))
                {
                    ComparyBLL.Update(dtCoInfo.Rows[0], compDAL);
                }
                else
                {
                    ComparyBLL.InsertNewData(dtCoInfo.Rows[0], compDAL);
                }
                compDAL.CommitCommand();

            }
            catch (Exception ex)
            {
                // Rolls back and rethrows, so the caller's catch reports the failure.
                compDAL.RollbackCommand();
                throw;
            }

        }
    }
}
