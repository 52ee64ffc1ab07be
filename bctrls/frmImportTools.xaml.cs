/*
 * Lets the user pick several .mp plugin packages and import them one after another. Button_Click
 * adds one ucImportToolItem per picked file to lstView and skips names already listed.
 * Button_Click_1 disables both buttons and walks the list on the UI thread. It calls ImportPlugin
 * for each item, which writes progress or failure text back onto that item. Since the work blocks
 * the UI thread, DoEvent pumps the dispatcher between steps so the text repaints. Each import
 * reads plugin.xml from a scratch extraction, checks the target folder, extracts again there and
 * registers the plugin in the default group.
 */
using Galrarix.B;
using Galrarix.Drawing;
using Galrarix.Wpf.Controls;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Threading;

namespace Galrarix.B
{
    /// <summary>
    /// frmImportTools.xaml 的交互逻辑
    /// </summary>
    public partial class frmImportTools : BaseWindow
    {
        #region ZD_指项
        /// <summary>
        /// Static, so every instance of this window shares one lock object. ImportPlugin holds it
        /// around the whole import of one package, scratch folder included.
        /// </summary>
        static object locaobj = new object();
        #endregion

        #region ZD_构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public frmImportTools()
        {
            InitializeComponent();
            // Uses the same Tag string as the single-package import window.
            Tag = "frmImportTool";
        }
        #endregion

        #region ZD_配置目录
        static string PluginDir
        {
            get
            {
                string pDir = MdUtility.StartupPath + "Plugin\\";
                if (!Directory.Exists(pDir))
                    Directory.CreateDirectory(pDir);
                return pDir;
            }
        }
        /// <summary>
        /// Scratch folder for reading plugin.xml. ImportPlugin deletes it right after reading, and
        /// this getter recreates it on the next access.
        /// </summary>
        static string TempPluginPath
        {
            get
            {
                string tPath = MdUtility.StartupPath + "PluginTemp\\";
                if (!Directory.Exists(tPath))
                    Directory.CreateDirectory(tPath);
                return tPath;
            }
        }
        #endregion

        #region ZD_事件
        /// <summary>
        /// 导入包选择-弹出文件框选择后添加到列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets several packages be added at once. Cancelling the dialog adds
            // nothing.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".mp";
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp文件(*.mp)|*.mp";
            if (openFileDialog.ShowDialog() == true)
            {
                foreach (string plugpath in openFileDialog.FileNames)
                {
                    string plugnm = System.IO.Path.GetFileNameWithoutExtension(plugpath);
                    // Duplicates are judged by comparing each item's PlugInName with the picked
                    // file's name, ignoring case.
                    if (!IsExistPlugIn(plugnm))
                    {
                        // Each new item keeps its package path, which is read back later through
                        // PlugInPath.
                        ucImportToolItem impItem = new ucImportToolItem();
                        impItem.SetPlugInPath(plugpath);
                        lstView.Items.Add(impItem);
                    }
                }
            }
        }
        /// <summary>
        /// 是否已存在插件
        /// </summary>
        /// <param name="strPlugInName"></param>
        /// <returns></returns>
        private bool IsExistPlugIn(string strPlugInName)
        {
            // Entries that are not ucImportToolItem are skipped. The method returns on the first
            // match and returns false for an empty list.
            foreach (var obj in lstView.Items)
            {
                var item = obj as ucImportToolItem;
                if (item != null)
                {
                    if (item.PlugInName.ToLower() == strPlugInName.ToLower())
                        return true;
                }

            }
            return false;
        }

        private void KillMD3DToolsDataExe()
        {
            foreach (Process p in Process.GetProcessesByName("MD3DToolsData"))
                p.Kill();
        }

        /// <summary>
        /// Example: with the plugin folder at C:\App\Plugin, a GUID of ..\x gives C:\App\x\1\ after
        /// GetFullPath. That path does not start with C:\App\Plugin\, so it is rejected. The root
        /// folder itself fails the length test.
        /// </summary>
        private static bool IsUnderDirectory(string path, string baseDir)
        {
            string full = System.IO.Path.GetFullPath(path);
            string root = System.IO.Path.GetFullPath(baseDir);
            if (!root.EndsWith("\\"))
                root += "\\";
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 导入选择的插件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Processes with this name are ended once before the batch, not before each package.
            KillMD3DToolsDataExe();
            // The buttons stay disabled until every item has been tried. ImportPlugin catches
            // errors from its own steps, so one failed item does not stop the loop. Every listed
            // item is imported again on each click.
            SetBtnEnable(false);
            foreach (var obj in lstView.Items)
            {
                var item = obj as ucImportToolItem;
                if (item != null)
                {
                    item.SetPlugInfo("正在导入……");
                    // The status text is set first, and DoEvent lets the dispatcher repaint it
                    // before the import blocks the UI thread.
                    this.DoEvent();
                    ImportPlugin(item.PlugInPath, item);
                }
            }
            SetBtnEnable(true);
        }
        /// <summary>
        /// 界面出来相应
        /// </summary>
        public void DoEvent()
        {
            // Pushes a nested dispatcher frame and queues ExitFrame at Background priority. That
            // priority runs only after rendering and input already queued have been processed, so
            // the call returns once pending UI work is done.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Callback for DoEvent. Setting Continue to false makes the pushed frame end, so PushFrame
        /// returns.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
        /// <summary>
        /// 设置操作按钮状态
        /// </summary>
        private void SetBtnEnable(bool flg)
        {
            btnImport.IsEnabled = flg;
            btnFileSelected.IsEnabled = flg;
        }

        #endregion

        #region ZD_业务
        /// <summary>
        /// 导入插件
        /// </summary>
        /// <param name="importPath"></param>
        private void ImportPlugin(string importPath, ucImportToolItem item)
        {
            lock (locaobj)
            {
                try
                {
                    //解压缩到插件临时目录
                    FastZip fz = new FastZip();
                    // Extracts into the scratch folder only to read plugin.xml. The package is
                    // extracted a second time below into its final folder.
                    fz.ExtractZip(importPath, TempPluginPath, "");

                    PluginObj plugin = Plugin.GetObjByXmlInfo(TempPluginPath + "\\plugin.xml");
                    //删除插件临时目录
                    DirectoryInfo dir = new DirectoryInfo(TempPluginPath);
                    // The scratch folder is deleted as soon as plugin.xml has been read, before
                    // the final extraction starts.
                    dir.Delete(true);
                    // The target is Plugin\GUID\Version\ built from plugin.xml. A path that
                    // resolves outside the plugin folder throws, and the outer catch shows that
                    // message on the item.
                    string dirPath = PluginDir + plugin.GUID + "\\" + plugin.Version + "\\";
                    if (!IsUnderDirectory(dirPath, PluginDir))
                        throw new Exception("插件包格式有误,请重新下载导入...");
                    if (!Directory.Exists(dirPath))
                        Directory.CreateDirectory(dirPath);

                    // An IOException here (files still locked) or any other error fails the item
                    // and leaves the method, releasing the lock.
                    try
                    {
                        fz.ExtractZip(importPath, dirPath, "");
                    }
                    catch (IOException)
                    {
                        item.SetInfoToolTips("插件正在使用中, 请关闭插件");
                        item.SetPlugInfo("导入失败");
                        return;
                    }
                    catch (Exception ex)
                    {
                        item.SetInfoToolTips(ex.Message);
                        item.SetPlugInfo("导入失败");
                        return;
                    }

                    try
                    {
                        item.SetPlugInfo("导入完成,正在设置启用……");
                        // Repaints the item's new status before the registration steps run.
                        this.DoEvent();

                        plugin.Icon = ImageHelper.GetImageByFile(dirPath + "app.png");
                        PluginGroupObj defaultGroupObj = PluginGroup.IsExistsDefalutGroup();
                        if (defaultGroupObj == null)
                        {
                            PluginGroup.SetDefaultGroup(0);
                            defaultGroupObj = PluginGroup.IsExistsDefalutGroup();
                        }
                        // The stored path is relative: plugin\GUID\Version\ is put in front of the
                        // entry path from plugin.xml.
                        plugin.PluginPath = "plugin\\" + plugin.GUID + "\\" + plugin.Version + "\\" + plugin.PluginPath;
                        plugin.PGroupID = defaultGroupObj.ID;
                        plugin.SortID = Plugin.GetGroupMaxSortID(defaultGroupObj.ID);

                        FileInfo fileInfo = new FileInfo(importPath);
                        // Megabytes with at most one decimal place. For example, 524,288 bytes
                        // gives "0.5", and 10,000 bytes gives "0".
                        plugin.Size = (fileInfo.Length / 1048576.0).ToString("0.#");

                        PluginDown.AddDownLog(plugin);
                        // Other listeners hear about the added plugin only when StartPlugin
                        // returns true, but the item shows success either way.
                        if (Plugin.StartPlugin(plugin))
                            CommonDeleteEvent.ESetChangePlugin(plugin, ActionType.Add);

                        item.SetPlugInfo("成功");
                    }
                    catch (Exception)
                    {
                        item.SetPlugInfo("导入失败");
                    }
                }
                catch (IOException)
                {
                    item.SetInfoToolTips("插件正在使用中, 请关闭插件");
                    item.SetPlugInfo("导入失败");
                }
                catch (Exception ex)
                {
                    item.SetInfoToolTips(ex.Message);
                    item.SetPlugInfo("导入失败");
                }
            }
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
