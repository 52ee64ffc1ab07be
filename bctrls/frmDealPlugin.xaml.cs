/*
 * Reorganises the plugin folders under the startup path's Plugin directory on a background task
 * once the window loads, showing a progress bar and status text, then closes the window itself.
 * Each qualifying plugin folder has its contents moved into a "1.0.0" subfolder. When an app.dll
 * is found, its plugin record is rewritten and a download log entry is added. Closing is cancelled
 * until the worker sets isCanClose in its finally block, so the window cannot be dismissed
 * mid-run. Control updates go through Dispatcher.Invoke because the work runs off the UI thread.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// Interaction logic for frmDealPlugin.xaml
    /// </summary>
    public partial class frmDealPlugin : BaseWindow
    {
        /// <summary>
        /// 是否可以继续关闭窗口
        /// </summary>
        private bool isCanClose;

        public frmDealPlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancels every close request until isCanClose is set, which happens only in SetPlugin's
        /// finally block.
        /// </summary>
        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isCanClose)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Runs SetPlugin on an unawaited thread-pool task so the window can render and the
        /// progress bar can update while folders are processed.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //异步开启线程
            System.Threading.Tasks.Task.Factory.StartNew(() => { SetPlugin(); });
        }

        /// <summary>
        /// 设置插件
        /// </summary>
        private void SetPlugin()
        {
            // An exception that escapes the loop stops the remaining folders, is reported through
            // Log and skips SystemConfig.UpdateSetPlugin; the finally block still closes the
            // window.
            try
            {
                // Ends every running process named MD3DToolsData before any files are moved.
                KillMD3DToolsDataExe();
                //获取所有插件
                string[] pluginfile = System.IO.Directory.GetDirectories(MdUtility.StartupPath + "Plugin");
                // Value rises by one per subfolder, skipped ones included, so a full pass fills
                // the bar; e.g. five subfolders give Maximum 5 and five increments.
                Dispatcher.Invoke(new Action(() => { pro.Maximum = pluginfile.Length; }));
                //遍历
                foreach (string s in pluginfile)
                {
                    //进度条+1
                    Dispatcher.Invoke(new Action(() => { pro.Value += 1; }));
                    //创建目录对象
                    System.IO.FileInfo pfileinfo = new System.IO.FileInfo(s);
                    //如果引导不是内置插件
                    if (pfileinfo.Name.Length <= 4 && !Plugin.IsFixed(pfileinfo.Name))
                    {
                        // Metadata is read first from an app.dll at the folder root; if none is
                        // found there, it is retried after the move from the 1.0.0 copy.
                        PluginObj defPluginObj = null;
                        if (System.IO.File.Exists(s + "\\app.dll"))
                            defPluginObj = Plugin.GetPluginObjByPath(s + "\\app.dll");

                        if (defPluginObj == null)
                        {
                            Log("正在处理：" + pfileinfo.Name);
                        }
                        else
                        {
                            Log("正在处理：" + defPluginObj.Name);
                        }
                        //初始化目录
                        System.IO.DirectoryInfo pDirectoryInfo = new System.IO.DirectoryInfo(pfileinfo.FullName);
                        //获取目录下文件夹
                        System.IO.DirectoryInfo[] pdirs = pDirectoryInfo.GetDirectories();
                        //获取目录下的文件
                        System.IO.FileInfo[] pfiles = pDirectoryInfo.GetFiles();
                        // pdirs and pfiles were listed before this folder is created, so a newly
                        // created 1.0.0 is not itself in the move list; e.g. Plugin\abcd\x.dll
                        // becomes Plugin\abcd\1.0.0\x.dll.
                        string pDir = pfileinfo.FullName + @"\1.0.0\";
                        if (!System.IO.Directory.Exists(pDir))
                        {
                            System.IO.Directory.CreateDirectory(pDir);
                        }
                        foreach (System.IO.DirectoryInfo dri in pdirs)
                        {
                            // A failed move is ignored so the remaining entries are still moved.
                            try
                            {
                                System.IO.Directory.Move(dri.FullName, pDir + dri.Name + "\\");
                            }
                            catch (Exception) { }
                        }
                        foreach (System.IO.FileInfo fi in pfiles)
                        {
                            try
                            {
                                System.IO.Directory.Move(fi.FullName, pDir + fi.Name);
                            }
                            catch (Exception) { }
                        }
                        if (System.IO.File.Exists(pDir + "app.dll"))
                        {
                            if (defPluginObj == null)
                            {
                                defPluginObj = Plugin.GetPluginObjByPath(pDir + "app.dll");
                            }
                            if (defPluginObj != null)
                            {
                                defPluginObj.CPath = "";//全部修改为空 为以后的命令规则处理
                                defPluginObj.SoftID = 0;
                                // The FileSize result for the versioned folder is divided by
                                // 1048576 and formatted with at most two decimals; e.g. 3670016
                                // becomes "3.5".
                                defPluginObj.Size = (AppUtility.FileSize(pDir) / 1048576.0).ToString("0.##");
                                // The relative path is built from the plugin's GUID rather than
                                // the folder name; e.g. GUID abc gives Plugin\abc\1.0.0\pgrun.exe.
                                // An existing record is only updated, while the download log entry
                                // is added either way.
                                defPluginObj.PluginPath = string.Format(@"Plugin\{0}\1.0.0\pgrun.exe", defPluginObj.GUID);
                                //判断表是否存在该项
                                if (Plugin.GetPluginByGuid(defPluginObj.GUID) != null)
                                {
                                    //更新数据
                                    Plugin.UpdatePluginInfo(defPluginObj);
                                }
                                //添加下载记录
                                PluginDown.AddDownLog(defPluginObj);
                            }
                        }
                        Log(pfileinfo.Name + "处理完成");
                    }
                }
                Log("插件处理完毕");
                // Reached only when no exception escaped the loop, so the setting is recorded
                // after a full pass.
                SystemConfig.UpdateSetPlugin(true);
            }
            catch (Exception ex)
            {
                Log("插件处理出现异常" + ex.Message);
            }
            finally
            {
                // Runs as a separate unawaited task, so it may still be running after the window
                // has closed.
                System.Threading.Tasks.Task.Factory.StartNew(() => { Plugin.UpdatePluginInfoPart(); });
                // Must be set before Close is invoked; otherwise the Closing handler would cancel
                // that close.
                isCanClose = true;
                Dispatcher.Invoke(new Action(() => { this.Close(); }));
            }

        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="text"></param>
        private void Log(string text)
        {
            // Invoke blocks the worker until the text is set, so status messages appear in the
            // order they were logged.
            Dispatcher.Invoke(new Action(() => { txtPro.Text = text; }));
        }

        /// <summary>
        /// 系统工具退出
        /// </summary>
        private void KillMD3DToolsDataExe()
        {
            Process[] Processs = Process.GetProcessesByName("MD3DToolsData");
            foreach (Process process in Processs)
            {
                process.Kill();
            }
        }
    }
}
