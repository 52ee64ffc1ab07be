/*
 * Parses an '&'-separated argument string into product id, name, optional sku name, version and
 * extra parameters, posts a download record to a web API, and builds local zip and model paths
 * that must stay under the startup folder. On load a background thread downloads the zip unless a
 * local model file already exists with at least the requested version. Progress events drive the
 * bar and set isfull at completion, while a one-second timer on the UI thread polls isfull and
 * then either launches the offline-library plugin or opens the local model directly.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace Galrarix.B
{
    /// <summary>
    /// frmDownloadModel.xaml 的交互逻辑
    /// </summary>
    public partial class frmDownloadModel
    {
        #region 变量
        /// <summary>
        /// 产品ID
        /// </summary>
        private string prodid="";
        /// <summary>
        /// 产品名
        /// </summary>
        private string prodname="";
        private string skuname="";
        private string ver="";
        /// <summary>
        /// 0 imports into the offline library; 1 is set when any argument segment contains
        /// "skuname" and changes the argument layout, the posted OperType and the action after
        /// download.
        /// </summary>
        private int actiontype = 0;
        private string modelpath = "";
        /// <summary>
        /// The download address is this prefix followed by prodid and ".zip".
        /// </summary>
        private string downurl = "http://download.modelhub.example/cGtnL29mZmxpbmU=_";
        /// <summary>
        /// 模型本地路径
        /// </summary>
        private string modellocalpath = "";
        private Galrarix.Net.HttpProc.WebClient client;
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that started it, here the UI thread, so
        /// ExecuteModelsAction can touch the window directly.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set by the progress handler when the download completes, or by the download thread when
        /// an up-to-date local model can be opened; the timer acts once it is true.
        /// </summary>
        private bool isfull = false;
        /// <summary>
        /// True only when no download was needed and the local model file can be opened directly.
        /// </summary>
        private bool IsCanExecute = false;
        /// <summary>
        /// Cleared whenever the window ends with an error or has nothing to do.
        /// </summary>
        public bool IsShow = true;

        /// <summary>
        /// Key/value pairs from the last argument segment, passed on when the model is opened.
        /// </summary>
        private Dictionary<string, string> dicparam=new Dictionary<string,string>();
        #endregion

        #region 构造
        /// <summary>
        /// Example: "id=AB1234C&amp;name=Bolt&amp;skuname=M6&amp;ver=3&amp;p=len:10;dia:6" gives
        /// prodid "AB1234C", actiontype 1, skuname "M6", ver "3" and dicparam {len:10, dia:6}; any
        /// failure becomes one generic exception with IsShow false.
        /// </summary>
        public frmDownloadModel(string args)
        {
            try
            {
                InitializeComponent();
                // Places the window at the bottom-right of the primary screen's working area, 5
                // pixels past its edge.
                System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                this.Top = rect.Height - this.Height + 5;
                this.Left = rect.Width - this.Width + 5;
                string[] routs = args.Split('&');
                // prodid needs at least six characters, because the folder path below takes
                // Substring(2, 4).
                this.prodid = routs[0].Split('=')[1];
                try
                {
                    // The last segment's value is used whatever its key. The inner catch lets
                    // construction go on if it is malformed, and a duplicate key stops parsing
                    // with the earlier pairs kept.
                    string tempparam = routs[routs.Length - 1].Split('=')[1];
                    TransferOfflinearg = tempparam;
                    if (tempparam != "")
                    {
                        string[] arrtemp = tempparam.Split(';');
                        foreach (string item in arrtemp)
                        {
                            if (item.IndexOf(':') > -1)
                            {
                                // Only the text between the first and second colon becomes the
                                // value, so "a:b:c" gives a → b.
                                this.dicparam.Add(MdConvert.ToString(item.Split(':')[0], ""), MdConvert.ToString(item.Split(':')[1], ""));
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                // '☆' is turned back into '&' after URL decoding, since a literal '&' would have
                // split the segment.
                this.prodname = AppUtility.UrlDecoder(routs[1].Split('=')[1]).Replace('☆', '&');
                // Contains matches anywhere in a segment, values included.
                for (int i = 0; i < routs.Length; i++)
                {
                    if (routs[i].Contains("skuname"))
                    {
                        this.actiontype = 1;
                    }
                }
                if (this.actiontype == 1)
                {
                    this.actiontype = 1;
                    // With a sku the third segment holds the sku name and the fourth the version;
                    // without one the version is third.
                    this.skuname = routs[2].Split('=')[1].Replace('☆', '&');
                    this.ver = routs[3].Split('=')[1];
                }
                else
                {
                    this.ver = routs[2].Split('=')[1];
                }
                timer.Interval = 1000;
                timer.Tick += new System.EventHandler(this.Timer_Tick);
                timer.Start();
                // Anonymous users (LoginUserID of 0 or less) are recorded with "0" in every user
                // field.
                string url = InterfaceUrl.IUrl + InterfaceUrl.IDownModel;
                Dictionary<string, string> params2 = new Dictionary<string, string>();
                {
                    if (UserConfig.LoginUserID > 0)
                    {
                        params2.Add("DownUser", UserConfig.LoginUserID.ToString());
                        params2.Add("DownCompID", UserConfig.LoginCompanyID.ToString());
                        params2.Add("DownUserName", User.GetInfo(UserConfig.LoginUserID).ViewName);
                    }
                    else
                    {
                        params2.Add("DownUser", "0");
                        params2.Add("DownCompID", "0");
                        params2.Add("DownUserName", "0");
                        params2.Add("DownUserAddress", "0");
                    }
                    params2.Add("DownDate", System.DateTime.Now.ToString());
                    params2.Add("ProdID", this.prodid);
                    // Encoding to UTF-8 and decoding again gives back the same text for
                    // well-formed strings.
                    params2.Add("ProdName", Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(this.prodname)));
                    params2.Add("MxType", "0");
                    params2.Add("SkuID", "0");
                    if (this.actiontype == 1)
                    {
                        params2.Add("SkuName", this.skuname);
                    }
                    else
                    {
                        params2.Add("SkuName", "");
                    }
                    params2.Add("OperType", this.actiontype.ToString());

                    Galrarix.Net.WebAPI.Post(url + "?prodID=" + this.prodid, params2);


                    // For prodid "AB1234C" this gives StartupPath +
                    // data\offline\pkg\AB\1234\AB1234C\mx\. StartupPath is concatenated directly,
                    // so it must end with a separator.
                    this.modellocalpath = Galrarix.MdUtility.StartupPath + @"data\offline\pkg\" + this.prodid.Substring(0, 2) + "\\" + this.prodid.Substring(2, 4) + "\\" + this.prodid + "\\mx\\";
                    this.modelpath = Galrarix.MdUtility.StartupPath;
                    // modelpath still equals StartupPath here, so this creates the startup folder
                    // if it is missing.
                    if (!Directory.Exists(this.modelpath))
                    {
                        Directory.CreateDirectory(this.modelpath);
                    }
                    string modelfolder = this.modellocalpath;
                    this.modellocalpath += this.prodname + ".md";
                    this.modelpath += this.prodid + ".zip";
                    // A prodid or prodname containing segments such as "..\" could resolve outside
                    // these folders. Such values raise ArgumentException, which the outer catch
                    // turns into the generic error.
                    if (!IsInsideFolder(Galrarix.MdUtility.StartupPath + @"data\offline\pkg\", modelfolder)
                        || !IsInsideFolder(modelfolder, this.modellocalpath)
                        || !IsInsideFolder(Galrarix.MdUtility.StartupPath, this.modelpath))
                    {
                        throw new ArgumentException();
                    }
                }
            }
            catch (Exception)
            {
                this.IsShow = false;
                throw new Exception("模型下载出错，请联系诺普客服！");
            }

        }

        /// <summary>
        /// Both paths are resolved to full form, and a separator is appended to the base so that
        /// "C:\pkg" does not match "C:\pkg2\x". The prefix test ignores case, and an empty base
        /// means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region 事件
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A background thread keeps the UI responsive during the download and does not keep
            // the process alive on exit.
            Thread thread = new Thread(new ThreadStart(DownLoadModelFile));
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 定时器tick事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, System.EventArgs e)
        {
            ExecuteModelsAction();
        }
        /// <summary>
        /// 模型下载完成便执行操作：0 进入离线库，1 生成模型
        /// </summary>
        private void ExecuteModelsAction()
        {
            try
            {
                if (this.isfull)
                {
                    // Stopping first makes the post-download action run at most once.
                    timer.Stop();
                    if (this.actiontype == 0)
                    {
                        ExecuteImportZip("0");
                    }
                    else
                    {
                        if (IsCanExecute)
                        {
                            string result = null;
                            // When registration is required the model opens only if CheckLisence
                            // returns 99; any other value does nothing and shows no message.
                            if (UserConfig.NeedReg)
                            {
                                Galrarix.Lisence.SoftReg.ProdID = "MDB";
                                Galrarix.Lisence.SoftReg.SoftName = "诺普宝2016";
                                Galrarix.Lisence.SoftReg.isMain = true;
                                System.DateTime? _date = System.DateTime.Now;
                                int value = Galrarix.Lisence.SoftReg.GetInstance().CheckLisence(ref _date, true, false);
                                if (value == 99)
                                {
                                    result = "99";
                                }
                            }
                            if (!UserConfig.NeedReg || result == "99")
                            {
                                try
                                {
                                    // Reads the file version, writes the files for the sku, then
                                    // opens the model with dicparam, and hides the window only
                                    // after that succeeds.
                                    Galrarix.MdFile mdFile = new Galrarix.MdFile(this.prodid, this.prodname, this.modellocalpath);
                                    mdFile.GetFileVerison();
                                    mdFile.WriteFiles(this.skuname);
                                    var temppath = mdFile.GetTempPath;
                                    var execfile = mdFile.GetMainFile;
                                    Galrarix.SolidWorksSession.OpenModel(mdFile, this.skuname, dicparam);
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        this.Hide();
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Galrarix.MessageBoxEx.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }));
                                }
                            }
                        }
                        else
                        {
                            // A freshly downloaded zip in generate mode is handed to the plugin
                            // with mode "1".
                            ExecuteImportZip("1");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsShow = false;
                    Galrarix.MessageBoxEx.Show(ex.Message.ToString(), "生成模型", MessageBoxButton.OK, MessageBoxImage.Hand);
                    this.Hide();
                }));
            }
        }
        /// <summary>
        /// The raw value of the last argument segment, appended to the plugin arguments only in
        /// mode "1".
        /// </summary>
        private string TransferOfflinearg = "";
        /// <summary>
        /// 下载完成后，启动离线库插件执行导入
        /// </summary>
        /// <param name="args">0 离线库操作  1 模型执行操作</param>
        private void ExecuteImportZip(string args)
        {
            // Returns silently if either the zip or the plugin executable is missing.
            if (!File.Exists(modelpath))
            {
                return;
            }
            string strpath = Galrarix.MdUtility.StartupPath + "Plugin\\0109\\mdofflindb.exe";
            if (!File.Exists(strpath))
            {
                return;
            }
            Process process = new Process();
            process.StartInfo.FileName = strpath;
            // Fields are tab-separated and the whole string is URL-encoded into one argument.
            // Example: zip "C:\App\AB1234C.zip", mode "1", sku "M6" gives
            // "C:\App\AB1234C.zip\t1\t1\t1\tM6\tlx\t" followed by TransferOfflinearg.
            string strarg = modelpath + "\t1\t" + args + "\t1\t" + this.skuname + "\tlx";
            if (args == "1")
            {
                strarg = strarg + "\t"+TransferOfflinearg;
            }
            process.StartInfo.Arguments = AppUtility.UrlEncoder(strarg);
            process.Start();
        }
        /// <summary>
        /// 下载模型数据
        /// </summary>
        private void DownLoadModelFile()
        {
            try
            {
                client = new Galrarix.Net.HttpProc.WebClient();
                client.DownloadProgressChanged += new Galrarix.Net.HttpProc.WebClientDownloadEvent(Client_DownloadProgressChanged);
                // The zip is downloaded whenever the .md model file is absent; otherwise the
                // window hides and versions are compared.
                if (!File.Exists(this.modellocalpath))
                {
                    client.DownloadFile(downurl + this.prodid + ".zip", this.modelpath);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Hide();
                    }));
                    Galrarix.MdFile mdfile = new Galrarix.MdFile(this.prodid, this.prodname, this.modellocalpath);
                    string fileVersion = null;
                    try
                    {
                        // Any failure to read the local version starts a download.
                        fileVersion = mdfile.GetFileVerison();
                    }
                    catch (Exception)
                    {
                        client.DownloadFile(downurl + this.prodid + ".zip", this.modelpath);
                    }
                    // Both versions are parsed as integers with 0 as default, so ver "5" against
                    // file "3" downloads, while "3" against "3" reuses the local file.
                    if (Galrarix.MdConvert.ToInt32(this.ver, 0) > Galrarix.MdConvert.ToInt32(fileVersion, 0))
                    {
                        client.DownloadFile(downurl + this.prodid + ".zip", this.modelpath);
                    }
                    else
                    {
                        if (this.actiontype == 0)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                Galrarix.MessageBoxEx.Show("模型已加入离线库，无需重复下载！", "模型下载");
                                this.Hide();
                            }));
                            this.IsShow = false;
                        }
                        else
                        {
                            // IsCanExecute is set before isfull, so that once the timer sees
                            // isfull it takes the direct-open path instead of the plugin.
                            this.IsCanExecute = true;
                            this.isfull = true;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.Hide();
                            }));
                        }
                    }

                }
            }
            catch (IOException)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsShow = false;
                    Galrarix.MessageBoxEx.Show("模型正在下载中或者正在使用,请稍后再试!");
                    this.Hide();
                }));
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsShow = false;
                    Galrarix.MessageBoxEx.Show("下载模型出错,请检查网络,稍后再试!");
                    this.Hide();
                }));
            }
        }

        /// <summary>
        /// 当模型数据下载事件量改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Client_DownloadProgressChanged(object sender, Galrarix.Net.HttpProc.DownloadEventArgs e)
        {
            // Completion is detected by received bytes equalling the total. isfull is set inside
            // the dispatcher call, after the window is hidden.
            if (e.bytesReceived == e.totalBytes)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.progressbar.Value = 100;
                    this.txtPercent.Text = "100/100";
                    this.txtStatus.Text = "下载已完成";
                    this.Hide();
                    this.isfull = true;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // ReceiveProgress is shown with "P" and scaled by 100 for the bar, so 0.375
                    // gives a percent text and a bar value of 37 after truncation.
                    txtPercent.Text = e.ReceiveProgress.ToString("P");
                    int byteSize = (int)(e.ReceiveProgress * 100);
                    progressbar.Value = byteSize;
                }));
            }
        }
        /// <summary>
        /// 当窗口关闭事件时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            // OK cancels the running download; any other answer keeps the window open by
            // cancelling the close.
            if (Galrarix.MessageBoxEx.Show("是否取消当前的下载?", "下载离线包", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                client.Cancel();
            }
            else
            {
                e.Cancel = true;
            }
        }
        #endregion
    }
}
