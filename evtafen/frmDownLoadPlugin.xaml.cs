/*
 * Downloads a plugin archive for one soft id into a temporary file, then extracts, registers and
 * starts it, showing progress in this window. The constructor builds the download URL and starts a
 * one-second timer. Loading the window starts the download on a background task. The progress
 * handler updates the UI and sets IsComplete once the received bytes equal the total. The next
 * timer tick sees IsComplete and runs the import once, then deletes the temp folder and hides the
 * window. Closing the window asks the user whether to cancel the download.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using Galrarix.Wpf.Controls;
using Galrarix.Net;
using Galrarix.Net.HttpProc;
using Galrarix;

namespace Galrarix.B
{
    /// <summary>
    /// frmDownLoadPlugin.xaml 的交互逻辑
    /// </summary>
    public partial class frmDownLoadPlugin : BaseWindow
    {
        public string Url { get; set; }
        /// <summary>
        /// Each read creates the PluginDownTemp folder if it is missing, so callers never need to
        /// create it. For soft id "42" the result is StartupPath + "PluginDownTemp\42.mp".
        /// </summary>
        public string SavePath
        {
            get
            {
                string path = MdUtility.StartupPath + "PluginDownTemp\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return MdUtility.StartupPath + "PluginDownTemp\\" + this.SoftID + ".mp";
            }
        }

        /// <summary>
        /// Filled in by CheckIsComplete as Plugin\{GUID}\{Version}\ under the startup path.
        /// </summary>
        public string ExtractPath = "";
        public string SoftID = "";

        WebClient client = Net.WebAPI.GetClient(15000);

        private Timer timer = new Timer();

        /// <summary>
        /// Set on the UI thread by the progress handler and read on the timer's thread.
        /// </summary>
        private bool IsComplete;
        
        /// <summary>
        /// Set before extraction starts, so a later tick that still sees IsComplete skips the
        /// import.
        /// </summary>
        private bool IsExtract;

        public frmDownLoadPlugin(string softid)
        {
            InitializeComponent();

            System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

            // Puts the window at the bottom-right of the primary screen's working area, 5 pixels
            // past each edge.
            this.Top = rect.Height - this.Height + 5;
            this.Left = rect.Width - this.Width + 5;

            this.SoftID = softid;
            
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(CheckIsComplete);
            timer.Start();

            this.Url = AppUtility.DownHttpServer() + "c29mdC9kb3dubG9hZA==_" + this.SoftID + ".mp"; ;
        }

        /// <summary>
        /// Runs on a timer thread every second, so all UI work goes through the Dispatcher. It does
        /// nothing until the download has finished.
        /// </summary>
        private void CheckIsComplete(object sender, ElapsedEventArgs e)
        {
            if (IsComplete)
            {
                KillMD3DToolsDataExe();

                PluginObj newdata = Plugin.GetNewPluginInfo(this.SoftID);
                // Disposing here stops further ticks, so the import below normally runs once.
                timer.Dispose();
                if (newdata != null)
                {
                    if (!IsExtract)
                    {
                        IsExtract = true;

                        ExtractPath = MdUtility.StartupPath + "Plugin\\" + newdata.GUID + "\\" + newdata.Version + "\\";
                        if (!Directory.Exists(ExtractPath))
                        {
                            Directory.CreateDirectory(ExtractPath);
                        }

                        try
                        {
                            FastZip zip = new FastZip();
                            zip.ExtractZip(SavePath, ExtractPath, "");
                            // Prefixes the versioned folder so the stored path is relative to the
                            // startup folder.
                            newdata.PluginPath = @"Plugin\" + newdata.GUID + "\\" + newdata.Version + "\\" + newdata.PluginPath;

                            PluginDown.AddDownLog(newdata);

                            // If there is no default group, the code creates one with
                            // SetDefaultGroup(0) and queries again. The group then supplies
                            // PGroupID and SortID.
                            var group = PluginGroup.IsExistsDefalutGroup();
                            if (group == null)
                            {
                                PluginGroup.SetDefaultGroup(0);
                                group = PluginGroup.IsExistsDefalutGroup();
                            }
                            newdata.PGroupID = group.ID;
                            newdata.SortID = Plugin.GetGroupMaxSortID(group.ID);
                            // Listeners are told of the new plugin only when StartPlugin returns
                            // true.
                            if (Plugin.StartPlugin(newdata))
                            {
                                this.Dispatcher.Invoke(new Action(() => { CommonDeleteEvent.ESetChangePlugin(newdata, ActionType.Add); })); 
                            }

                            this.Dispatcher.Invoke(new Action(() => { this.txtStatus.Text = "导入插件成功...";}));
                            // Keeps the success text visible for one second before the finally
                            // block hides the window.
                            System.Threading.Thread.Sleep(1000);
                        }
                        catch (Exception)
                        {
                            this.Dispatcher.Invoke(new Action(() => { MessageBoxEx.Show("导入插件失败，请稍后重试...", "导入插件"); this.Hide(); }));
                        }
                        finally
                        {
                            // Runs after both success and failure, so the temp archive never
                            // outlives the import.
                            DeleteTemp();
                            this.Dispatcher.Invoke(new Action(() => { this.Hide(); }));
                        }
                    }
                }
                else
                {
                    // A null result means no plugin info was found. The temp file is deleted and a
                    // failure message is shown.
                    DeleteTemp();
                    this.Dispatcher.Invoke(new Action(() => { MessageBoxEx.Show("导入插件失败，请检查网络稍后重试...", "导入插件"); this.Hide(); }));
                }
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The blocking DownloadFile call runs off the UI thread. The progress handler is
            // attached before the call, so no progress event is missed.
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    client.DownloadFile(this.Url, this.SavePath);
                }
                catch (IOException) { }
                catch (Exception ex)
                {
                    DeleteTemp();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxEx.Show(ex.Message);
                        this.Close();
                    }));
                } 
            }));
        }

        private void Client_DownloadProgressChanged(object sender, DownloadEventArgs e)
        {
            // Equal byte counts mark completion. Because IsComplete is set inside the dispatcher
            // call, the timer picks it up on a later tick.
            if (e.bytesReceived == e.totalBytes)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    progressbar.Value = 100;
                    this.txtPercent.Text = "100/100";
                    this.txtStatus.Text = "下载已完成";
                    IsComplete = true;
                    this.txtStatus.Text = "正在导入...";
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // With a ReceiveProgress of 0.4567, "P" formats the value as a percentage, and
                    // the truncating cast gives the bar a value of 45.
                    this.txtPercent.Text = e.ReceiveProgress.ToString("P");
                    int progress = (int)((100 * e.ReceiveProgress));
                    progressbar.Value = progress;
                }));
            }
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OK cancels the client and deletes the temp file. Any other answer sets e.Cancel so
            // the window stays open.
            if (MessageBoxEx.Show("是否取消当前的下载?", "下载插件", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                client.Cancel();
                try
                {
                    DeleteTemp();
                }
                catch (Exception) { }
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void KillMD3DToolsDataExe()
        {
            // Kills every running process named MD3DToolsData.
            foreach (Process process in Process.GetProcessesByName("MD3DToolsData"))
            {
                process.Kill();
            }
        }

        private void DeleteTemp()
        {
            if (File.Exists(this.SavePath))
            {
                try
                {
                    FileInfo fileinfo = new FileInfo(this.SavePath);
                    // Deletes the whole PluginDownTemp folder recursively. The SavePath getter
                    // recreates it on its next read.
                    fileinfo.Directory.Delete(true);
                }
                catch (Exception) { }
            }
        }
    }
}
