/*
 * Imports one plugin package as soon as the window loads, with no user input. The Loaded handler
 * starts ImportPlugin on a background task. That method extracts the archive at PluginPath into a
 * scratch folder to read plugin.xml, then extracts it again into a folder named by the plugin's
 * GUID and version under the plugin directory, and registers the plugin. Every UI update from that
 * task goes through Dispatcher.Invoke. Status text appears in txtStatus, and the window hides
 * itself once the import ends, whether it succeeded or failed. PluginPath must be set before
 * Loaded fires, because the task reads it then.
 */
using Galrarix.B;
using Galrarix.Drawing;
using Galrarix.Wpf.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Windows.Forms;

namespace Galrarix.B
{
    /// <summary>
    /// frmImportTool.xaml 的交互逻辑
    /// </summary>
    public partial class frmImportTool : BaseWindow
    {
        #region ZD_指项
        /// <summary>
        /// Returns the Plugin folder under the startup path and creates it on first use, so callers
        /// can build paths without checking that it exists.
        /// </summary>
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
        /// 导入包路径
        /// </summary>
        public string PluginPath { get; set; }
        /// <summary>
        /// Scratch folder used only to reach plugin.xml. ImportPlugin deletes it with its contents
        /// in finally, and this getter recreates it on the next access.
        /// </summary>
        static string TempPlugin
        {
            get
            {
                string plugin = MdUtility.StartupPath + "ImportPlugin\\";
                if (!Directory.Exists(plugin))
                    Directory.CreateDirectory(plugin);
                return plugin;
            }
        }
        #endregion

        #region ZD_构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public frmImportTool()
        {
            InitializeComponent();
            Tag = "frmImportTool";

            // Puts the window at the bottom-right of the primary screen's working area,
            // overhanging by 5 pixels. For example, a 1080-high work area and a 200-high window
            // give Top = 885.
            System.Drawing.Rectangle workingRect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            Top = workingRect.Height - Height + 5;
            Left = workingRect.Width - Width + 5;
        }
        #endregion

        private void KillMD3DToolsDataExe()
        {
            foreach (Process p in Process.GetProcessesByName("MD3DToolsData"))
                p.Kill();
        }

        /// <summary>
        /// True only when path resolves strictly inside baseDir. Both paths are made absolute, so
        /// ".." segments are resolved first. The trailing backslash stops a sibling such as Plugin2
        /// from matching Plugin, the length test rejects the root itself, and case is ignored.
        /// </summary>
        private static bool IsUnderDirectory(string path, string baseDir)
        {
            string full = System.IO.Path.GetFullPath(path);
            string root = System.IO.Path.GetFullPath(baseDir);
            if (!root.EndsWith("\\"))
                root += "\\";
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #region 导入插件
        /// <summary>
        /// 导入插件
        /// </summary>
        /// <param name="importPath"></param>
        private void ImportPlugin(string importPath)
        {
            // This runs on the background task, so processes with that name are ended before
            // either extraction starts.
            KillMD3DToolsDataExe();
            try
            {
                FastZip fz = new FastZip();
                // This first extraction only exposes plugin.xml. The package is extracted a second
                // time below into its final folder.
                fz.ExtractZip(PluginPath, TempPlugin, "");

                string xmlPath = TempPlugin + "plugin.xml";
                if (!File.Exists(xmlPath))
                    throw new Exception("插件包格式有误,请重新下载导入...");
                PluginObj plugin = Plugin.GetObjByXmlInfo(xmlPath);
                RecordTxt(string.Format("正在导入{0}...", plugin.Name));
                
                // GUID and Version come from plugin.xml. Values that would resolve outside the
                // plugin folder are rejected before anything is written there.
                string dir =PluginDir + plugin.GUID + "\\" + plugin.Version + "\\";
                if (!IsUnderDirectory(dir, PluginDir))
                    throw new Exception("插件包格式有误,请重新下载导入...");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                fz.ExtractZip(PluginPath, dir, "");
                plugin.Icon = ImageHelper.GetImageByFile(dir + "app.png");
                // When no default group exists, one is created with SetDefaultGroup(0) and looked
                // up again, and the plugin is placed in that group.
                PluginGroupObj defaultGroupObj = PluginGroup.IsExistsDefalutGroup();
                if (defaultGroupObj == null)
                {
                    PluginGroup.SetDefaultGroup(0);
                    defaultGroupObj = PluginGroup.IsExistsDefalutGroup();
                }
                // The stored path is relative: plugin\GUID\Version\ is put in front of the entry
                // path read from plugin.xml.
                plugin.PluginPath = "plugin\\" + plugin.GUID + "\\" + plugin.Version + "\\" + plugin.PluginPath;
                plugin.PGroupID = defaultGroupObj.ID;
                plugin.SortID = Plugin.GetGroupMaxSortID(defaultGroupObj.ID);

                FileInfo fileInfo = new FileInfo(importPath);
                // Size in megabytes with at most one decimal place. For example, a 3,670,016-byte
                // package gives "3.5".
                plugin.Size = (fileInfo.Length / 1048576.0).ToString("0.#");

                PluginDown.AddDownLog(plugin);
                // The add notification is raised on the UI thread, and only when StartPlugin
                // returns true.
                if (Plugin.StartPlugin(plugin))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    { CommonDeleteEvent.ESetChangePlugin(plugin, ActionType.Add); }));
                }
                RecordTxt(string.Format("导入{0}成功！", plugin.Name));
            }
            catch (IOException)
            {
                RecordTxt("请停止该插件的使用再进行导入...");
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                RecordTxt(ex.Message);
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                // Runs on every outcome: it removes the scratch folder, hides the window, then
                // calls CheckPluginUpdate.
                DirectoryInfo dir = new DirectoryInfo(TempPlugin);
                dir.Delete(true);
                this.Dispatcher.Invoke(new Action(() => this.Hide()));
                Plugin.CheckPluginUpdate();
            }
        }
        #endregion

        #region ZD_其他方法
        /// <summary>
        /// 记录文本
        /// </summary>
        /// <param name="msg"></param>
        private void RecordTxt(string msg)
        {
            // Invoke blocks the calling task until the text has been set on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    txtStatus.Text = msg;
                }));
        }
        #endregion

        #region ZD_事件
        /// <summary>
        /// 页面加载-开启线程进行包导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Running the import off the UI thread lets the window render and show status while
            // extraction runs.
            Task.Factory.StartNew(() =>
                {
                    ImportPlugin(PluginPath);
                });
        }
        #endregion
    }
}
