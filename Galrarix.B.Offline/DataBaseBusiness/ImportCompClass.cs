/*
 * Imports a company package. It names the source database c{id}.db inside the extracted folder and
 * targets offline.db under the startup path. Both paths go to the shared ImportDB routine; any
 * exception is shown in a message box and returned as false.
 */
using System;
using System.Windows;
using Galrarix.B.Offline.BLL;
using Galrarix.Data;
using Galrarix.B.DAL;
using Galrarix.Data.SQLite;

namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入Company
    /// </summary>
    public class ImportCompClass:ImportEnterBaseClass
    {
        /// <summary>
        /// 把data拷贝到targetDataBase
        /// </summary>
        /// <returns></returns>
        public  bool ExecImport(string strSourcePath,string strObjId, bool isoffline)
        {
            bool bResult = false;
            try
            {
                string strSourceObjName = string.Format("c{0}.db",strObjId);
                DataConn.GetSingle(strSourceObjName, strSourcePath);
                // strSourcePath must end in a separator, because the file name is appended
                // directly. For example, C:\tmp\x\ and id 7 give C:\tmp\x\c7.db.
                string strSourceDbPath = strSourcePath + strSourceObjName;

                string strTargetPath = string.Format("{0}{1}", AppUtility.GetStartupPath(isoffline), "offline.db");

                bResult = ImportDB(strSourceDbPath, strTargetPath, strObjId, isoffline);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                bResult = false;
            }

            return bResult;
        }
    }
}
