/*
 * Provides the shared steps for importing an extracted archive into the local offline database. It
 * unpacks the zip into a folder named after it and tells from the folder's single .db file whether
 * it holds a company or a product. It then registers that file under the ConnectKey connection,
 * copies the comp and pkg folders into the offline folders, and runs the table imports in a fixed
 * order. The table steps read the source only through ConnectKey, so InitialLocalConKey must have
 * registered it before ImportDB runs.
 */
using System;
using System.IO;
using System.Data;
using Galrarix.B.DAL;
using Galrarix.B.Offline.BLL;
using Galrarix.Data;
using ICSharpCode.SharpZipLib.Zip;

namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入总入口
    /// </summary>
    public class ImportEnterBaseClass
    {
        /// <summary>
        /// Connection name that every import step reads the source through; InitialLocalConKey
        /// rebinds it to the current source file.
        /// </summary>
        public string ConnectKey = "ConImport";
        /// <summary>
        /// 解压文件 并且返回解压后的目录
        /// </summary>
        /// <param name="strZipPath"></param>
        /// <param name="strTargetPath"></param>
        /// <param name="strSourcePath"></param>
        /// <returns></returns>
        public string  JieYa(string strZipPath,string strTargetPath,ref string strSourcePath)
        {
            // Cleared first, so a missing zip leaves the ref parameter empty as well as returning
            // an empty name.
            strSourcePath = "";
            if (!File.Exists(strZipPath))
            {
                return "";
            }

            string strFileName = "";
            strFileName = Path.GetFileNameWithoutExtension(strZipPath);
             
            //解压文件
            FastZip fastZip = new FastZip();
            // strTargetPath must end in a separator. For example, D:\tmp\ and pkg01.zip give
            // D:\tmp\pkg01\ as the extraction folder.
            string filePath = "{0}{1}\\";
            filePath=string.Format(filePath,strTargetPath,strFileName);
            
            fastZip.ExtractZip(strZipPath, filePath, "");

            // The folder handed back keeps its trailing separator, which the later path joins in
            // ExecImportFile, ExecImport and GetImportType rely on.
            strSourcePath = filePath;
            return strFileName;
        }
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <returns></returns>
        protected  void CopyFile(string strSourcePath,string strTargetPath)
        {
             
            FileOperater fo = new FileOperater();
            fo.CopyDirectory(strSourcePath, strTargetPath);
             
            
        }
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <returns></returns>
        public bool ExecImportFile(string strSourcePath,bool isoffline)
        {
            // The comp and pkg names are appended straight onto strSourcePath, so it must end in a
            // separator.
            string strFlag="{0}{1}";
            string strCompSource = string.Format(strFlag,strSourcePath, "comp");
            string strPkgSource = string.Format(strFlag, strSourcePath, "pkg");
            try
            {
                CopyFile(strCompSource, AppUtility.GetOfflineCompFolder(isoffline));
                CopyFile(strPkgSource, AppUtility.GetOfflinePkgFolder(isoffline));
                return true;
               
            }
            catch (Exception)
            { }
            // Any exception from either copy, including the parent-into-child check, ends up here
            // as false. Files copied before the failure stay in place.
            return false;
        }

      /// <summary>
        /// 初始化导入数据库连接
      /// </summary>
      /// <param name="strSourcePath"></param>
        /// <param name="strObjId"></param>
      /// <param name="isProduct">是否导入的产品信息；False为导入企业信息</param>
      public  void InitialLocalConKey(string strSourcePath,string strObjId,bool isProduct)
        {
            string strObjName = "";
            // The p or c prefix matches the type letter that GetImportType reads from the .db file
            // name.
            if (isProduct)
            {
                strObjName = string.Format("p{0}.db",strObjId);
            }
            else
            {
                strObjName = string.Format("c{0}.db",strObjId);
            }

            string strSourceDbPath = DataConn.GetSingle(strObjName,strSourcePath);
                         
            // Deleting the key before adding it replaces any connection left under it by an
            // earlier import.
            ConnectionManager.Delete(ConnectKey);
            ConnectionManager.Add(ConnectKey, strSourceDbPath);  
        }

       /// <summary>
       /// 导入数据库文件
       /// </summary>
       /// <param name="strSourceDbPath"></param>
       /// <param name="strTargetPath"></param>
       /// <param name="strCompId"></param>
       /// <returns></returns>
        protected bool ImportDB(string strSourceDbPath, string strTargetPath, string strCompId,bool isoffline)
        {            
            //1.判断源数据是否存在 -存在
             if (!File.Exists(strSourceDbPath))
                 return false;
            //2.判断目标数据库是否存在-不存在则创建 DataBase
            if (!CreateTargetDB(strTargetPath,isoffline))
                return false;

            try
            {
                //导入信息
                ImportCoInfo ic = new ImportCoInfo();
                // A non-numeric id throws here and is reported like any other failure. The product
                // import passes "0", so ImportCoInfo takes the first company in the source.
                int compId = int.Parse(strCompId);
                ic.ConectKey = ConnectKey;
                ic.ImportCoInfoData(compId);
                ImportPkgClass pkg = new ImportPkgClass();
                // The same product table feeds both the category count adjustment and the industry
                // import.
                DataTable dtPkg = ProductBLL.GetProductListByCompId(compId, "");
                pkg.ConectKey = ConnectKey;
                pkg.ImportPkgCls(compId, dtPkg);

                ImportPkgIndustry impKIndust = new ImportPkgIndustry();
                impKIndust.ConectKey = ConnectKey;
                impKIndust.ImportIndustry(compId, dtPkg);

                // Each call below imports one table; ImportPkgInfo is the only call limited by
                // compId.
                ImportLinkBrankIndustry lin = new ImportLinkBrankIndustry();
                 lin.ConectKey = ConnectKey;
                lin.ImportLinkData();
                lin.ImportLinkClassBrank();
                lin.ImportLinkClassIndustry();
                lin.ImportPkgBrank();
                lin.ImportPkgClassExt();
                lin.ImportPkgInfoPicture();
                lin.ImportProductPro();
                lin.ImportProductStu();
                lin.ImportPkgInfo(compId);
            }

            catch (Exception ex)
            {
                // A failed step rolls back its own table and passes the error here, which ends the
                // import; the tables earlier steps committed stay written.
                System.Windows.MessageBox.Show(ex.Message);
                return false;
               
            }
           
            // True means every step completed.
            return true;

        }

        /// <summary>
        /// 创建目标数据库
        /// </summary>
        /// <param name="strTargetPath"></param>
        /// <returns></returns>
        public bool CreateTargetDB(string strTargetPath,bool isoffline)
        {
            // An existing target file is reused as it is; only a missing one is created, from the
            // path DataConn.GetSingle returns for offline.db.
            if (!File.Exists(strTargetPath))
            {
                try
                {
                    DataBase.CreateDataBase(strTargetPath, DataConn.GetSingle("offline.db", isoffline));
                }
                catch (Exception ex)
                {
                      // The failure is shown to the user and turned into false, which makes
                      // ImportDB stop before any table is written.
                      System.Windows.MessageBox.Show(ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the extracted folder, ignoring any error while deleting it, and deletes the zip
        /// only when asked. An exception while deleting the zip is not caught.
        /// </summary>
        public void DeleteTemp(string strZipPath, bool isDeleteZip, string strSourcePath)
        {
            if (Directory.Exists(strSourcePath))
            {
                try
                {
                    Directory.Delete(strSourcePath, true);
                }
                catch { }
            }

            if (isDeleteZip)
            {
                if (File.Exists(strZipPath))
                {
                    File.Delete(strZipPath);
                }
            }
        }

        /// <summary>
        /// 获取数据库文件路径
        /// </summary>
        /// <param name="strFilePat"></param>
        /// <returns></returns>
        private string GetDbPath(string strFilePat)
        {
            // Returns the path of the only .db file in the folder, or an empty string when there
            // are none or several.
            string strSourcePath = "";

            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(strFilePat);

            System.IO.FileInfo[] fileInfo = d.GetFiles("*.db");

            if (fileInfo != null && fileInfo.Length == 1)
            {
                strSourcePath = fileInfo[0].FullName;
            }

             
            return strSourcePath;
        }

        /// <summary>
        /// 获取文件的导入类型
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public EnumImportType GetImportType(string strFilePath, ref string strObjId)
        {
            // Requires exactly one .db file and a pkg subfolder. The first letter of the file name
            // picks the kind and the rest becomes strObjId. For example, c42.db gives Comp and 42,
            // p7.db gives Product and 7, and x1.db gives None.
            string strSourcePath = "";
            strObjId = "";
            if (strFilePath == "")
                return EnumImportType.None;

            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(strFilePath);

            System.IO.FileInfo[] fileInfo = d.GetFiles("*.db");

            if (fileInfo != null && fileInfo.Length == 1)
            {
                strSourcePath = fileInfo[0].FullName;
            }
            else
            {
                return EnumImportType.None;
            }

            string strNameNoEx = Path.GetFileNameWithoutExtension(strSourcePath);

         string strType = strNameNoEx.Substring(0, 1);
         strObjId = strNameNoEx.Substring(1, strNameNoEx.Length - 1);

         System.IO.DirectoryInfo[] pkgFileInfo = d.GetDirectories("pkg");
         System.IO.DirectoryInfo[] compFileInfo = d.GetDirectories("comp");

          if (pkgFileInfo == null || pkgFileInfo.Length==0)
          {
              return EnumImportType.None;
          }

         if (fileInfo.Length == 1)
         { 
          
         // The letter is compared in lower case, so C42.db also counts as a company.
         if (strType.ToLower() == "c")
             return EnumImportType.Comp;
         else if (strType.ToLower() == "p")
             return EnumImportType.Product;
         }


         return EnumImportType.None;
        }
    
    
    }
}
