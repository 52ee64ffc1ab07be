/*
 * Once the window loads, a background thread splits ZipPath on ';' and unpacks each existing
 * archive into a shared temp folder under the startup path. GetImportType then decides whether a
 * package is a product or a component. Each importer writes into offline.db under the startup
 * path. When IsMakeModel is set, a product is then opened as a model using StuName and
 * DictionaryValues. Temp data is removed on the UI thread after the loop, and the application then
 * shuts down. ZipPath and the other properties must be set before Loaded fires, because the thread
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Galrarix.Wpf.Controls;
using Galrarix.B.Offline.DataBaseBusiness;
using Galrarix.B;
using System.IO;
using Galrarix.B.Offline.BLL;
using Galrarix.B.OfflineLibraryDataBase;
using Galrarix.Lisence;
using Galrarix;

namespace OfflineLibraryDataBase
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// Archive paths separated by ';'. Empty entries and missing files are skipped, so
        /// "a.zip;;b.zip" processes only a.zip and b.zip.
        /// </summary>
        public string ZipPath { get; set; }

        /// <summary>
        /// Passed unchanged as the second argument of every DeleteTemp call.
        /// </summary>
        public bool IsDeleteZipFile { get; set; }

        private bool m_IsMakeModel = false;

        /// <summary>
        /// When true, a product that imports successfully and has a non-empty id is opened through
        /// MakeModel.
        /// </summary>
        public bool IsMakeModel
        {
            get { return m_IsMakeModel; }
            set { m_IsMakeModel = value; }
        }
        private int m_ImPortType;

        public int ImPortType
        {
            get { return m_ImPortType; }
            set { m_ImPortType = value; }
        }

        /// <summary>
        /// Handed to MakeModel as its skuname argument.
        /// </summary>
        public string StuName { get; set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwarded to SolidWorksSession.OpenModel together with the model file.
        /// </summary>
        public Dictionary<string, string> DictionaryValues { get; set; }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ImportObject();
        }

        private void ImportObject()
        {
            // The import runs off the UI thread, and work that touches the UI is marshalled with
            // Dispatcher.Invoke.
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                ImportEnterBaseClass importBaseClass = new ImportEnterBaseClass();
                string strSourcePath = "";

                string tempPath = AppUtility.GetStartupPath(true) + "temp\\";
                if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);

                string[] strZipPaths = ZipPath.Split(';');
                List<string> strDeleteList = new List<string>();
                List<string> strDeleteZipList = new List<string>();
                foreach (var item in strZipPaths)
                {
                    if (item.Length == 0 || !File.Exists(item)) continue;
                    try
                    {
                        // JieYa reports the unpacked location through strSourcePath. If it throws,
                        // that archive is cleaned up and the loop moves on.
                        importBaseClass.JieYa(item, tempPath, ref strSourcePath);
                    }
                    catch (Exception)
                    {
                        importBaseClass.DeleteTemp(item, IsDeleteZipFile, strSourcePath);
                        continue;
                    }

                    string strObjId = "";
                    // strObjId comes back through ref and is left empty when the package carries
                    // no object id.
                    var type = importBaseClass.GetImportType(strSourcePath, ref strObjId);


                    switch (type)
                    {
                        case EnumImportType.None:
                            importBaseClass.DeleteTemp(item, IsDeleteZipFile, strSourcePath);
                            break;
                        case EnumImportType.Product:
                            ImportProduct(strSourcePath, strObjId, importBaseClass, item);
                            break;
                        case EnumImportType.Comp:
                            ImportComp(strSourcePath, strObjId, importBaseClass);
                            break;
                    }

                    // Two parallel lists share the same index, so temp folder i pairs with archive
                    // i when they are deleted after the loop.
                    if (type != EnumImportType.None)
                    {
                        strDeleteList.Add(strSourcePath);
                        strDeleteZipList.Add(item);
                    }

                }
                // Invoke is synchronous, so the worker waits while cleanup and Shutdown run.
                // Shutdown happens even if every archive was skipped.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    for (int i = 0; i < strDeleteList.Count; i++)
                    {
                        importBaseClass.DeleteTemp(strDeleteZipList[i], IsDeleteZipFile, strDeleteList[i]);
                    }
                    Application.Current.Shutdown();
                }));


            });
            t.Start();
        }
        //重新导入；
        private void ImportProduct(string strSourcePath, string strObjId, ImportEnterBaseClass importBaseClass, string strZipPath)
        {
            ImportProductClass importProduct = new ImportProductClass();
            bool resultBool = importProduct.ExecImportFile(strSourcePath, true);
            // When the file import fails, temp data is removed at once. The paths are still queued
            // by the caller, because the type was not None.
            if (!resultBool)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    importBaseClass.DeleteTemp(strZipPath, IsDeleteZipFile, strSourcePath);
                }));
                return;
            }

            // Sets up the connection key that is later read back as importProduct.ConnectKey for
            // the product lookup.
            importProduct.InitialLocalConKey(strSourcePath, strObjId, true);

            string targetDBPath = string.Format("{0}{1}", AppUtility.GetStartupPath(true), "offline.db");
            // If offline.db cannot be created, the method returns before any import or model step.
            if (!importProduct.CreateTargetDB(targetDBPath, true)) return;

            resultBool = importProduct.ExecImport(strSourcePath, strObjId, true);

            //解压边样条的时候，是没有strObjid的，此时不需要创建模型，如果解压失败，也没有办法进行创建；
            if (strObjId == "" || !resultBool)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {

                }));

                return;
            }
            if (IsMakeModel)
            {
                // The product is looked up on the worker thread. Only the MakeModel call, which
                // needs the UI, is marshalled.
                ProductObj productObj = ProductBLL.GetProductObjById(strObjId, importProduct.ConnectKey);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    MakeModel(strObjId, productObj.Name, StuName);
                }));
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        /// <summary>
        /// Configures SoftReg and returns quietly if MdFileCheckList returns 1. Otherwise it
        /// resolves the model DB path, writes the files for skuname and opens the model. Any
        /// exception is shown in a message box on the UI thread, which holds the waiting import
        /// thread until the box is dismissed.
        /// </summary>
        private void MakeModel(string prodid, string prodname, string skuname)
        {
            try
            {
                SoftReg.ProdID = "MDB";
                SoftReg.SoftName = "DemoSoft";
                SoftReg.isMain = false;

                if (CommonCls.MdFileCheckList() == 1) return;
                string modelDBPath = AppUtility.GetModelDBPath(prodid, prodname, true);
                Galrarix.MdFile mdFile = new Galrarix.MdFile(prodid, prodname, modelDBPath);
                mdFile.GetFileVerison();
                mdFile.WriteFiles(skuname);
                var tempDirPath = mdFile.GetTempPath;
                var _mainFile = mdFile.GetMainFile;

                SolidWorksSession.OpenModel(mdFile, skuname, DictionaryValues);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        //导入构件
        private void ImportComp(string strSourcePath, string strObjId, ImportEnterBaseClass importBaseClass)
        {
            ImportCompClass importComp = new ImportCompClass();
            bool resultBool = importComp.ExecImportFile(strSourcePath, true);
            // Unlike the product path, the connection key is set before the file-import result is
            // checked, and with false as its last argument.
            importComp.InitialLocalConKey(strSourcePath, strObjId, false);

            // No cleanup happens here on failure. The temp folder is still removed by the final
            // loop in ImportObject.
            if (!resultBool)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                }));
                return;
            }

            string targetDBPath = string.Format("{0}{1}", AppUtility.GetStartupPath(true), "offline.db");
            if (!importComp.CreateTargetDB(targetDBPath, true)) return;

            // Components never trigger model creation, so the outcome only decides which empty
            // Invoke runs.
            resultBool = importComp.ExecImport(strSourcePath, strObjId, true);

            //解压边样条的时候，是没有strObjid的，此时不需要创建模型，如果解压失败，也没有办法进行创建；
            if (!resultBool || strObjId == "")
            {
                this.Dispatcher.Invoke(new Action(() =>
                {

                }));
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
            }));


        }



    }
}
