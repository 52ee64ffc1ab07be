/*
 * Imports a product package the same way as the company import, but with the source file p{id}.db
 * and a company id of "0". ImportCoInfo therefore takes the first company in the source, while the
 * category, industry and package steps receive 0.
 */
using System;
using System.Windows;
using Galrarix.B.Offline.BLL;
using Galrarix.Data;
using Galrarix.B.DAL;

namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入Product
    /// </summary>
    public class ImportProductClass:ImportEnterBaseClass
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
                string strSourceObjName = string.Format("p{0}.db",strObjId);
                DataConn.GetSingle(strSourceObjName, strSourcePath);
                // strSourcePath must end in a separator, because the file name is appended
                // directly to it.
                string strSourceDbPath = strSourcePath + strSourceObjName;

                string strTargetPath = string.Format("{0}{1}", AppUtility.GetStartupPath(isoffline), "offline.db");

                // strObjId names only the source file; the id passed on to ImportDB is "0".
                bResult = ImportDB(strSourceDbPath, strTargetPath, "0", isoffline);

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
