/*
 * Downloads a package zip into the startup folder on a background thread, shows progress, and then
 * launches a local tool on the saved file. The progress handler sets isdownfull on the UI thread,
 * and a one-second timer polls that flag. Closing the window asks whether to cancel, while errors
 * and completion only hide the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Forms;
using Galrarix.Net;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;
using System.Threading;
using System.Timers;
using Galrarix;
using System.IO;
using System.Diagnostics;

namespace Galrarix.B
{
    /// <summary>
    /// frmDownLoad.xaml 的交互逻辑
    /// </summary>
    public partial class frmDownLoad : BaseWindow
    {
        private bool isdownfull;
        /// <summary>
        /// The package constructor appends packageId plus ".zip" to both url and localurl, so the
        /// download target matches the file that is launched.
        /// </summary>
        private string url = AppUtility.DownHttpServer() + "Y29tcC9vZmZsaW5l_";
        private string localurl = Galrarix.MdUtility.StartupPath;
        private System.Timers.Timer timer = new System.Timers.Timer();
        //弹出提示框是否显示
        public bool IsShow = true;
        private Galrarix.Net.HttpProc.WebClient client = new Galrarix.Net.HttpProc.WebClient();
        public frmDownLoad()
        {
            InitializeComponent();
        }
        public frmDownLoad(string packageId)
        {
            InitializeComponent();
            // Puts the window 5 pixels past the bottom-right corner of the primary working area.
            Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            this.Top = workingArea.Height - this.Height + 5;
            this.Left = workingArea.Width - this.Width + 5;
            url = url + packageId + ".zip";
            localurl = localurl + packageId + ".zip";
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread and stops polling once the download is reported complete. If
            // the file is missing, nothing is launched.
            if (isdownfull)
            {
                timer.Stop();
                if (!File.Exists(localurl))
                    return;
                string filename = MdUtility.StartupPath + "Plugin\\0109\\mdofflindb.exe";
                Process p = new Process();
                p.StartInfo.FileName = filename;
                // The saved path and the fixed fields are joined with tabs and URL-encoded into a
                // single argument.
                p.StartInfo.Arguments = AppUtility.UrlEncoder(localurl + "\t1\t0\t0\t0\tlx");
                p.Start();
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isdownfull)
            {
                Thread getInfoThread = new Thread(DownLoad);
                // The thread is a background thread, so an unfinished download does not keep the
                // process alive.
                getInfoThread.IsBackground = true;
                getInfoThread.Start();
            }
        }

        private void DownLoad()
        {
            try
            {
                client.DownloadProgressChanged += new Galrarix.Net.HttpProc.WebClientDownloadEvent(Client_DownloadProgressChanged);
                client.DownloadFile(url, localurl);
            }
            catch (Exception)
            {
                // On failure the transfer is cancelled, and the message and Hide run on the UI
                // thread. Hide does not raise Closing, so no cancel prompt appears.
                IsShow = false;
                client.Cancel();
                this.Dispatcher.Invoke(new Action(delegate {
                    MessageBoxEx.Show("模型下载出错，请选择“下载到本地”，并使用星图设计器导入下载的模型包。");
                    this.Hide();
                }));
            }
        }

        void Client_DownloadProgressChanged(object sender, Galrarix.Net.HttpProc.DownloadEventArgs e)
        {
            // Completion means received bytes equal the total. UI changes go through
            // Dispatcher.Invoke because the download runs on a worker thread.
            if (e.bytesReceived == e.totalBytes)
            {
                this.Dispatcher.Invoke(new Action(delegate {
                    isdownfull = true;
                    progressbar.Value = 100;
                    txtPercent.Text = "100/100";
                    txtStatus.Text = "下载已完成";
                    this.Hide();
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate {
                    txtPercent.Text = e.ReceiveProgress.ToString("P");
                    // ReceiveProgress is a fraction; for example, 0.4567 shows as percent text and
                    // sets the bar to 45 after truncation.
                    int per = (int)(e.ReceiveProgress * 100);
                    progressbar.Value = per;
                }));
            }
            return;
        }


        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OK cancels the transfer and lets the window close; any other answer keeps the window
            // open and the download running.
            if (MessageBoxEx.Show("是否取消当前的下载?", "下载离线包", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                client.Cancel();
            }
            else
            {
                e.Cancel = true;
            }
        }
    }
}
