/*
 * Downloads an update archive, unpacks it into the application's startup folder and records the
 * new update version, showing progress in a text block. On load, a client from WebAPI and a 1000
 * ms timer are set up, and the download starts on a background task. The progress handler sets a
 * completion flag once the received bytes equal the total. The timer's handler polls that flag,
 * disposes the timer and starts extraction on another task. Extraction and each caught download
 * failure end in DeleteTemp, which removes the download folder and closes the window with
 * DialogResult taken from IsRight.
 */
using ICSharpCode.SharpZipLib.Zip;
using Galrarix.Net;
using Galrarix.Net.HttpProc;
using Galrarix.Wpf.Controls;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace Galrarix.B
{
    public partial class frmUpdateSoft : BaseWindow
    {
        WebClient client;
        //读取文件地址

        public string GetUrl
        {
            get
            {
                return DownUrl + "mdb/updatesoft.zip";
            }
        }
        //存储文件地址

        public string SavePath
        {
            // Creates the UpdateSoft folder on each read if it is missing, so the caller can write
            // to the returned path. DeleteTemp later removes this whole folder.
            get
            {
                string path = MdUtility.StartupPath + "UpdateSoft\\";
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                return path + "updatesoft.zip";
            }
        }

        private string DownUrl = "http://www.calbevio.com/update/";

        /// <summary>
        /// Set from download progress events and read by the timer handler on another thread.
        /// </summary>
        bool IsDownFull = false;//是否下载完成
        bool IsStartExtruct = false;//是否开始解压

        public string UpdateVer = "";

        Timer timer = new Timer();
        /// <summary>
        /// Starts true and is set to false by any caught failure, and it becomes the window's
        /// DialogResult.
        /// </summary>
        bool IsRight = true;
        public frmUpdateSoft()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The version passed here is stored through SystemConfig.UpdateUpdateVer after extraction;
        /// the parameterless constructor leaves it empty.
        /// </summary>
        public frmUpdateSoft(string ver)
        {
            InitializeComponent();
            UpdateVer = ver;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                client = WebAPI.GetClient(5000);
                timer.Interval = 1000;
                timer.Elapsed += new ElapsedEventHandler(CheckIsComplete);
                timer.Start();
                // DownloadFile blocks until it finishes, so it runs off the UI thread to keep the
                // window responsive.
                Task.Factory.StartNew(() =>
                {
                    StartDown();
                });
            }
            catch (Exception)
            {
                IsRight = false;
                SetLog("下载失败,请重启程序");
                DeleteTemp();
            }
        }

        void StartDown()
        {
            //下载文件
            System.Threading.Thread.Sleep(1000);
            try
            {
                // The handler is attached before DownloadFile starts, so progress from this
                // download is reported.
                client.DownloadProgressChanged += new WebClientDownloadEvent(Client_DownloadProgressChanged);
                client.DownloadFile(GetUrl, SavePath);
            }
            catch (Exception)
            {
                IsRight = false;
                SetLog("下载失败,请重启程序");
                DeleteTemp();
            }

        }

        void Client_DownloadProgressChanged(object sender, DownloadEventArgs e)
        {
            try
            {
                // Completion is detected from progress events rather than from DownloadFile
                // returning. For example, 2048 of 2048 bytes sets the flag, while 1024 of 2048
                // shows a percentage, since the P format multiplies ReceiveProgress by 100.
                if (e.bytesReceived == e.totalBytes)
                {
                    IsDownFull = true;
                    return;
                }
                else
                {
                    //修改下载进度
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetLog("已下载：" + e.ReceiveProgress.ToString("P"));
                    }));
                }
            }
            catch (Exception)
            {
                IsRight = false;
                SetLog("下载失败,请重启程序");
                DeleteTemp();
            }
        }

        /// <summary>
        /// 检查下载是否是完成状态
        /// </summary>
        void CheckIsComplete(object sender, ElapsedEventArgs e)
        {
            // IsStartExtruct makes sure extraction starts only once, even if another tick arrives
            // before the timer is disposed.
            if (IsDownFull && !IsStartExtruct)
            {
                IsStartExtruct = true;
                // Disposing the timer stops any further ticks.
                timer.Dispose();
                SetLog("下载完成");
                SetLog("正在释放文件...");
                ExctractFile();
            }
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        void ExctractFile()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    FastZip fz = new FastZip();
                    // The empty filter extracts every entry into the startup folder, so updated
                    // files land beside the running executable.
                    fz.ExtractZip(SavePath, MdUtility.StartupPath, "");
                    SetLog("释放完成...");
                    SetLog("更新程序初始化完成...");
                    // Reached only when extraction threw nothing, so the version is recorded only
                    // after a successful unpack.
                    SystemConfig.UpdateUpdateVer(UpdateVer);
                }
                catch (Exception)
                {
                    IsRight = false;
                    SetLog("释放文件失败,请重启程序");
                }
                finally
                {
                    // Cleanup and closing run whether extraction succeeded or failed.
                    DeleteTemp();
                }
            });
        }

        /// <summary>
        /// Deletes the folder holding the archive, with its contents, only if the archive exists,
        /// then closes the window on the UI thread with the final result.
        /// </summary>
        void DeleteTemp()
        {
            if (System.IO.File.Exists(SavePath))
            {
                System.IO.FileInfo info = new System.IO.FileInfo(SavePath);
                info.Directory.Delete(true);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = IsRight;
                this.Close();
            }));
        }

        /// <summary>
        /// Can be called from any thread because it marshals through Dispatcher.Invoke. Each call
        /// replaces the text, so only the latest message stays visible.
        /// </summary>
        void SetLog(string log)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                txtProgress.Text = log;
            }));
        }
    }
}
