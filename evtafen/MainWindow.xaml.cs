using System;
using System.IO;
using System.IO.Pipes;
using System.Data;
using System.Linq;
using System.Timers;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WinForm = System.Windows.Forms;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.ComponentModel;

using Galrarix;
using Galrarix.Net;
using Galrarix.B.controls;
using Galrarix.Lisence;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using Galrarix.B.Support;
using Galrarix.B.model;
using Galrarix.B.enums;
using Galrarix.B.Config;


namespace Galrarix.B
{
    public partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// Taken only around the FlagRun assignments that SetReLogin makes after a password dialog.
        /// The other writes to FlagRun do not take it.
        /// </summary>
        public static object LockRun = new object();
        /// <summary>
        /// Gates the network poll. While false, ListenNetStateSingle raises no line-state change.
        /// It is cleared when an automatic re-login throws, and set again by the retry timer or by
        /// SetReLogin.
        /// </summary>
        public static bool FlagRun = true;

        /// <summary>
        /// Hover card for the logged-in user. M_Timer_Tick creates it on the first hover tick and
        /// reuses it afterwards.
        /// </summary>
        private frmPersonSmallCard m_frmPersonSmallCard;
        /// <summary>
        /// Tray icon built in InitializeNotify. Both exit paths hide it before calling
        /// Environment.Exit.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        public string fromargs = "";
        public string fromtype = "";
        /// <summary>
        /// Retry timer for automatic re-login. Its interval is set to 30 s in BaseWindow_Loaded,
        /// and SetOfflineState starts it after a non-user login failure. It is a
        /// System.Timers.Timer, so Elapsed runs on a pool thread and keeps firing until
        /// SetOfflineState stops it.
        /// </summary>
        private System.Timers.Timer autologintimer = new System.Timers.Timer();
        /// <summary>
        /// While false, SetOfflineState makes no online attempt. IsAutoLogin sets it back to true
        /// when the retry timer fires.
        /// </summary>
        public bool IsCanAutoLogin = true;
        /// <summary>
        /// Width of the window's drop shadow, used as the overhang for clamping and docking.
        /// SetMainLocation scales it by DpiX, so at DpiX 1.5 it becomes 16.5. When no saved
        /// position exists it stays 11.
        /// </summary>
        private double ShadowWidth = 11d;

        /// <summary>
        /// WinINet call that returns whether any connection is configured and fills dwFlag with
        /// connection-type bits.
        /// </summary>
        [DllImport("winInet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// Bits tested against the dwFlag result. Only the first three count as a usable
        /// connection.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 0x1;
        private const int INTERNET_CONNECTION_LAN = 0x2;
        private const int INTERNET_CONNECTION_PROXY = 0x4;
        private const int INTERNET_CONNECTION_MODEM_BUSY = 0x8;
        //监测网络是否正常
        private void StartListenNetState()
        {
            // The loop inside never returns, so this task holds its thread for the life of the
            // process.
            var t = new Task(() =>
            {
                ListenNetState();
            });
            t.Start();
        }

        private void ListenNetState()
        {
            try
            {
                // Sleeps one second before each check. An exception from one check is only logged,
                // and polling continues.
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        ListenNetStateSingle();
                    }
                    catch (Exception e1)
                    {
                        Console.WriteLine("ListenNet-->" + e1.Message);
                    }
                }
            }
            catch (Exception e2)
            { }
        }

        /// <summary>
        /// Serializes SetOfflineState, so online and offline transitions started from the poll,
        /// from message events and from dialogs cannot interleave. Monitor locks are re-entrant, so
        /// a state event raised inside SetOfflineState on the same thread can enter again.
        /// </summary>
        private static object locklinne = new object();
        /// <summary>
        /// Compares real connectivity with UserConfig.IsOnLine and raises a state change only when
        /// they disagree for a logged-in user while FlagRun is set. For example, a true result with
        /// flags 0x8 (busy modem only) takes the "no usable connection" branch and pushes an online
        /// client offline. That branch does not check OfflineType.
        /// </summary>
        private void ListenNetStateSingle()
        {
            int flagNet = 0;
            //读取网络连接状态结果判断是否已连通互联网(或局域网)  
            bool isConnectNet = InternetGetConnectedState(ref flagNet, 0);
            if (isConnectNet)
            {
                //网络连接中  
                //判断连接方式
                if ((flagNet & INTERNET_CONNECTION_MODEM) == INTERNET_CONNECTION_MODEM
                    || (flagNet & INTERNET_CONNECTION_LAN) == INTERNET_CONNECTION_LAN
                    || (flagNet & INTERNET_CONNECTION_PROXY) == INTERNET_CONNECTION_PROXY)
                {
                    //通过MODEM连接方式
                    //INTERNET_CONNECTION_MODEM 0x1 本地系统使用调制解调器连接到互联网。 
                    //通过局域网连接方式
                    //INTERNET_CONNECTION_LAN 0x2 本地系统使用局域网连接到互联网。
                    //通过代理连接方式
                    //INTERNET_CONNECTION_PROXY 0x4 本地系统使用代理服务器连接到互联网。
                    if (!UserConfig.IsOnLine && UserConfig.LoginUserID > 0 && UserConfig.OfflineType == 0 && FlagRun)
                    {
                        // Reaches SetOfflineState(true) through the handler subscribed in
                        // BaseWindow_Loaded. That call attempts a silent re-login.
                        CommonDeleteEvent.ESetChangeLineState(true);
                    }
                }
                else
                {
                    //没有连接  
                    if (UserConfig.IsOnLine && UserConfig.LoginUserID > 0 && FlagRun)
                    {
                        // Connected, but not via modem, LAN or proxy, so the client is treated as
                        // offline.
                        CommonDeleteEvent.ESetChangeLineState(false);
                    }
                }
            }
            else
            {
                //网络未连接  
                if (UserConfig.IsOnLine && UserConfig.LoginUserID > 0 && UserConfig.OfflineType == 0 && FlagRun)
                {
                    // Raised only when OfflineType is 0. Another OfflineType leaves an online
                    // client as it is.
                    CommonDeleteEvent.ESetChangeLineState(false);
                }
            }
        }

        /// <summary>
        /// InitializeComponent must come first because every later step touches named controls.
        /// When UserConfig.IsOnLine is already true, the SetOfflineState call does nothing, because
        /// its online branch requires the client to be offline. When it is false, controls are
        /// disabled and the network message service is closed.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // A background thread, so a listener blocked in WaitForConnection does not keep the
            // process alive on exit.
            new Thread(InitializeProtocol) { IsBackground = true }.Start();
            SetOfflineState(UserConfig.IsOnLine);
            MsgEvents.ReceiveMessageEvent += MsgEvents_ReceiveMessageEvent;
            MsgEvents.LanUserOnlineChangedEvent+=MsgEvents_LanUserOnlineChangedEvent;  
            SetMainLocation();
            Skin.SetMainSkin();
            StartListenNetState();

            // Work that may hit the network is kept off the UI thread. Registration is posted only
            // for a logged-in user.
            Task.Factory.StartNew(() =>
            {
                Plugin.UpdatePluginInfoPart();   
                if (UserConfig.LoginUserID > 0)
                {
                    SetRegMsg();
                }
            });
        }
        /// <summary>
        /// Only for UserType 1. Builds a registration object from the license state ("1" or "0"),
        /// the encrypted machine code and the login Melvaria, serializes its dictionary form to
        /// JSON and posts it. A failed post is swallowed, so startup never fails because of it.
        /// </summary>
        private void SetRegMsg()
        {
            string MachineState = string.Empty;
            string MachineCode = string.Empty;
            string Melvaria = string.Empty;
           
            if (UserConfig.UserType == 1)
            {
                MachineState =getMachineState();
                MachineCode =getMachineCode();
                Melvaria = UserConfig.LoginMelvaria;
                RegMelvariaActivityObj temp = new RegMelvariaActivityObj();
                temp.MachineState = MachineState;
                temp.MachineCode = MachineCode;
                temp.Melvaria = Melvaria;
                var json = new JavaScriptSerializer().Serialize(temp.ToDictionary());
                string url = InterfaceUrl.GetApiUrl(InterfaceUrl.RegMelvariaActivity);
                try
                {
                    WebAPI.Post(url, json);
                }
                catch
                { }
            }

        }

        /// <summary>
        /// The static SoftReg properties are assigned before GetInstance, so the license check runs
        /// for this product. A CheckLisence result of 99 maps to "1"; every other result maps to
        /// "0".
        /// </summary>
        private string getMachineState()
        {
            SoftReg.ProdID = AppConfig.Soft;
            SoftReg.SoftName = AppConfig.SoftName;
            SoftReg.isMain = true;
            DateTime? expiryDate = DateTime.Now;
            var result = SoftReg.GetInstance().CheckLisence(ref expiryDate);
            var machinecode = SoftReg.GetInstance().GetMachineCode();
            if (result == 99)
            {
                return "1";  //表示正式版
            }
            else //表示是试用版
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns the machine code 3DES-encrypted with the license object's key, not in plain
        /// form.
        /// </summary>
        private string getMachineCode()
        {
            var soft = SoftReg.GetInstance();
            var cu = new Lisence.Security();
            return cu.Encrypt3DES(soft.GetMachineCode(), soft.key);
        }

        /// <summary>
        /// Restores the saved window position. It returns early, leaving XAML placement, when no
        /// config row exists or either coordinate is blank. Afterwards it clamps to the primary
        /// screen. With a screen 1920 wide and a saved Left of 2000, Left becomes 1920 minus Width.
        /// A saved Left of -30 with ShadowWidth 11 becomes -11.
        /// </summary>
        private void SetMainLocation()
        {
            DataTable dt = UserSysConfig.GetPositionConfig();
            if (dt == null || dt.Rows.Count == 0)
                return;

            if (MdConvert.ToString( dt.Rows[0]["MainLeft"]) == "" || MdConvert.ToString(dt.Rows[0]["MainTop"]) == "")
                return;

            this.Left = MdConvert.ToDouble(dt.Rows[0]["MainLeft"]);
            this.Top = MdConvert.ToDouble(dt.Rows[0]["MainTop"]);
            //处理4K影响
            Galrarix.Wpf.Controls.Win32.GetDpi();
            ShadowWidth = Galrarix.Wpf.Controls.Win32.DpiX * ShadowWidth;
            if (this .Left> System.Windows.SystemParameters.PrimaryScreenWidth)
            {
                this .Left = System.Windows.SystemParameters.PrimaryScreenWidth - this .Width;
            }
            else if(this .Left <-ShadowWidth)
            {
                this .Left =-ShadowWidth;
            }
            if (this .Top > System.Windows.SystemParameters.PrimaryScreenHeight)
            {
                this .Top = System.Windows.SystemParameters.PrimaryScreenHeight - this .Height ;
            }
           else if(this .Top <-ShadowWidth)
            {
                this .Top =-ShadowWidth;
            }
        }

        /// <summary>
        /// Runs on whatever thread raises ReceiveMessageEvent, so the handlers marshal UI work
        /// through Dispatcher.Invoke. Any exception here is swallowed, so one bad packet cannot
        /// stop delivery of later ones.
        /// </summary>
        private void MsgEvents_ReceiveMessageEvent(MsgPacket msg)
        {
            try
            {
                switch (msg.Type)
                {
                    case MsgType.Text:
                        ReceiveTextMessage(msg);
                        break;
                    case MsgType.Shake:
                        ReceiveShakeMessage(msg);
                        break;
                    case MsgType.File:
                        ReceiveFileMessage(msg);
                        break;
                    case MsgType.FileCancel:
                        ReceiveFileCancelMessage(msg);
                        break;
                    case MsgType.FileUploadCompleteNotice:
                        ReceiveFileUploadCompleteNoticeMessage(msg);
                        break;
                    case MsgType.ModelMessage:
                        OpenMessage(msg);
                        break;
                    case MsgType.ModelMessage2:
                        ReceiveModelMessage(msg);
                        break;
                    // Server-forced offline. It applies only while online.
                    case MsgType.ChangeLineState2:
                        if (UserConfig.IsOnLine)
                            CommonDeleteEvent.ESetChangeLineState(false);
                        break;
                    // Server-signalled online. It applies only for a logged-in user who is
                    // offline.
                    case MsgType.ChangeLineState1:
                        if (!UserConfig.IsOnLine && UserConfig.LoginUserID > 0)
                            CommonDeleteEvent.ESetChangeLineState(true);
                        break;
                    case MsgType.BeQuit:
                        ReceiveBeQuit();
                        break;
                    case MsgType.GroupMsg2:
                        break;
                    case MsgType.ShopReply:
                        break;
                    case MsgType.RemoteShopMsg:
                        break;
                    default:
                        break;
                }
                // Second pass for visible message types. When the sender already has an open chat
                // window, the type handler above did nothing, so this pass flashes that window
                // instead.
                if (msg.Type == MsgType.Text || msg.Type == MsgType.Shake || msg.Type == MsgType.File || msg.Type == MsgType.ModelMessage2)
                {
                    if (ChatUtility.IsOpenedChatForm(msg.SendID))
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // A sender ID of 0 or below skips the lookup, leaving compid at 0.
                            UserObj userobj = null;
                            int compid = 0;
                            if (msg.SendID > 0)
                            {
                                userobj = User.GetInfo(msg.SendID);
                                if (userobj.CompID>0)
                                {
                                    compid = userobj.CompID;
                                }
                            }
                            this.Dispatcher.Invoke(() =>
                            {
                                
                                var cmtype=0;
                                // ChartMerge 0 becomes a true first argument to
                                // GetOpenedChatWindow; any other value becomes false.
                                if (UserConfig.ChartMerge==0)
                                {
                                    cmtype=0;
                                }
                                else
                                {
                                    cmtype=1;
                                }
                                frmChat frmchat = ChatUtility.GetOpenedChatWindow(cmtype ==0, msg.SendID,compid);
                                if (frmchat!=null)
                                {
                                    if (!frmchat.IsActive)
                                    {
                                        // Flashes only when the chat window is not active, so a
                                        // conversation the user is looking at is left alone.
                                        AppConfig.FlashWindow(frmchat);
                                    }
                                  
                                }
                            });
                        });
                    }
                }
             

            }
            catch
            { }
        }

        /// <summary>
        /// Shows the notice only when the user holds the "Q66" authority. The packet content is
        /// decoded as UTF-8 on the UI thread.
        /// </summary>
        private void OpenMessage(MsgPacket msg)
        {
            if (!User.IsHasAuthority("Q66")) return;
            this.Dispatcher.Invoke(() =>
            {
                var content = System.Text.Encoding.UTF8.GetString(msg.Content);
                frmNotice freq = new frmNotice(msg.SendID, content);
                freq.Show();
            });
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the message box is closed, so the relaunch waits for the
        /// user. The executable in the startup folder is then started with the argument
        /// "redologin", and this process exits at once.
        /// </summary>
        private void ReceiveBeQuit()
        {
            this.Dispatcher.Invoke(() => MessageBoxEx.Show("该帐号被强制退出！"));
            new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = MdUtility.StartupPath + "evtafen.exe",
                    Arguments = "redologin"
                }
            }.Start();
            Environment.Exit(0);
        }

        /// <summary>
        /// Plays the notice sound for every text packet. When the sender has no open chat window,
        /// the sender is queued in TempMessage and, for a positive sender ID, the message is saved
        /// to history as incoming and sent. With Popup set to 0 a chat window is also opened on the
        /// UI thread.
        /// </summary>
        private void ReceiveTextMessage(MsgPacket msg)
        {
            SoundPlayer.PlayMessageNotice();
            if (!ChatUtility.IsOpenedChatForm(msg.SendID))
            {
                // Queued even for a sender ID of 0 or below; only the history save and the popup
                // need a positive ID.
                TempMessage.AddMessage(msg.SendID);
                if (msg.SendID > 0)
                {
                    var content = System.Text.Encoding.UTF8.GetString(msg.Content);
                    var user = User.GetInfo(msg.SendID);
                    //保存聊天记录
                    ChatHistory.AddMsgRecord(new ChatHistoryObj
                    {
                        Content = content,
                        MessageDirect = MessageDirect.Come,
                        Status = (int)MessageState.SendSuccess,
                        RecordTime = DateTime.Now,
                        FilePath = "",
                        TargetUserCompID = user.CompID,
                        TargetUserCompName = user.CompanyName,
                        TargetUserId = user.ID,
                        TargetUserName = user.ViewName,
                        TargetUserMelvaria = user.MelvariaNumber,
                    });
                    // Popup 0 means open the chat at once; other values leave the message waiting
                    // in TempMessage.
                    if (UserConfig.Popup == 0)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ChatUtility.StartChat(msg.SendID, 0);
                        });
                    }
                }
            }
           
        }

        /// <summary>
        /// Same flow as ReceiveTextMessage, except that the history record is tagged
        /// MessageType.SupportModel.
        /// </summary>
        private void ReceiveModelMessage(MsgPacket msg)
        {
            SoundPlayer.PlayMessageNotice();
            if (!ChatUtility.IsOpenedChatForm(msg.SendID))
            {
                TempMessage.AddMessage(msg.SendID);
                if (msg.SendID > 0)
                {
                    var content = System.Text.Encoding.UTF8.GetString(msg.Content);
                    var user = User.GetInfo(msg.SendID);
                    //保存聊天记录
                    ChatHistory.AddMsgRecord(new ChatHistoryObj
                    {
                        Content = content,
                        MessageDirect = MessageDirect.Come,
                        Status = (int)MessageState.SendSuccess,
                        RecordTime = DateTime.Now,
                        FilePath = "",
                        TargetUserCompID = user.CompID,
                        TargetUserCompName = user.CompanyName,
                        TargetUserId = user.ID,
                        TargetUserName = user.ViewName,
                        TargetUserMelvaria = user.MelvariaNumber,
                        MessageType = MessageType.SupportModel,
                    });
                    if (UserConfig.Popup == 0)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ChatUtility.StartChat(msg.SendID, 0);
                        });
                    }
                }
            }

        }

        /// <summary>
        /// With no chat window open, opens one and shakes the window StartChat returns. An open
        /// window is flashed by the dispatcher instead.
        /// </summary>
        private void ReceiveShakeMessage(MsgPacket msg)
        {
            if (!ChatUtility.IsOpenedChatForm(msg.SendID))
            {
                this.Dispatcher.Invoke(() =>
                {
                    AppUtility.ShakeWindow(ChatUtility.StartChat(msg.SendID, 0));
                });
            }
        }

        /// <summary>
        /// Only for senders with no open chat window. A name ending in ".mdtemp" is accepted at
        /// once and saved under ReceiveFiles with a ".jpg" extension, so "abc.mdtemp" becomes
        /// "&lt;ReceiveFiles&gt;abc.jpg". Any other file is queued in TempMessage until the chat is
        /// opened.
        /// </summary>
        private void ReceiveFileMessage(MsgPacket msg)
        {
            if (!ChatUtility.IsOpenedChatForm(msg.SendID))
            {
                var fileName = msg.GetFileName();
                if (fileName.EndsWith(".mdtemp"))
                {
                    var name = Path.GetFileNameWithoutExtension(fileName);
                    MsgSrv.SendFileStartReceNotice(msg.ID, UserConfig.ReceiveFiles + name + ".jpg");
                }
                else
                    TempMessage.AddFile(msg);
            }
        }

        /// <summary>
        /// Walks the pending list from the end and removes only the last entry whose ID matches,
        /// then stops. Duplicate IDs earlier in the list remain.
        /// </summary>
        private void ReceiveFileCancelMessage(MsgPacket msg)
        {
            if (! ChatUtility.IsOpenedChatForm(msg.SendID))
            {
                for (var i = TempMessage.NoOpenedFileReceiveList.Count - 1; i >= 0; i--)
                {
                    if (TempMessage.NoOpenedFileReceiveList[i].ID == msg.ID)
                    {
                        TempMessage.NoOpenedFileReceiveList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects an empty name and any name with directory parts; for example "a\\b" yields
        /// GetFileName "b", which differs, so nothing is downloaded. The download runs
        /// synchronously on the event thread and saves the ".png" resource as ".jpg" under
        /// ReceiveFiles.
        /// </summary>
        private void ReceiveFileUploadCompleteNoticeMessage(MsgPacket msg)
        {
            var fileName = Encoding.UTF8.GetString(msg.Content);
            if (string.IsNullOrEmpty(fileName) || fileName != Path.GetFileName(fileName))
                return;
            Galrarix.Net.WebAPI.GetClient(120000).DownloadFile(AppUtility.PicHttpServer() + "dGVtcA==_" + fileName + ".png", UserConfig.ReceiveFiles + fileName + ".jpg");
        }

        /// <summary>
        /// Startup that needs the loaded window. The main window is registered, the message service
        /// started, user data bound and state events subscribed. A link that arrived before loading
        /// is acted on, then the tray icon, plugin setup and the retry timer are initialized. Every
        /// exception is swallowed, so a failure midway skips all later steps silently.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AppConfig.manWindow = this;
                MsgSrv.StartMessageService();
                BindUserData();
                CommonDeleteEvent.SetChangeBackground += ChangeBackground;
                CommonDeleteEvent.SetChangeLineState += CommonDeleteEvent_SetChangeLineState;
                CommonDeleteEvent.SetChangeMsgNotice += CommonDeleteEvent_SetChangeMsgNotice;
                if (UserConfig.LoginUserID > 0)
                {
                    CommonDeleteEvent.SetChangeUserInfo += CommonDeleteEvent_SetChangeUserInfo;
                    CommonDeleteEvent.SetChangeUserLogo += CommonDeleteEvent_SetChangeUserLogo;                  
                    // A link received by the pipe listener before the window loaded is replayed
                    // here on its own thread; only logged-in users get this.
                    if (fromargs != "" && fromtype != "")
                    {
                        try
                        {
                            Thread msgThread = new Thread(ShowMsg);
                            msgThread.Start();
                        }
                        catch (Exception err)
                        {
                            MessageBoxEx.Show(err.Message.ToString(), null, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    // Guest sessions have no personal or company center.
                    btnComp.Visibility = Visibility.Collapsed;
                }
                InitializeNotify();
                InitializePlugin();
                initSupportHelper();
                // Only sets up the retry timer; it stays stopped until SetOfflineState starts it
                // after a failed automatic login.
                autologintimer.Interval = 30000;
                autologintimer.Elapsed += IsAutoLogin;
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Retry timer callback on a pool thread. It re-enables both the network poll and the
        /// automatic re-login, so the next poll while connected triggers another attempt.
        /// </summary>
        private void IsAutoLogin(object sender, EventArgs e)
        {
            FlagRun = true;
            IsCanAutoLogin = true;
        }

        /// <summary>
        /// Shows the plugin setup dialog modally when plugins are not configured. BaseWindow_Loaded
        /// blocks here until the dialog closes, so initSupportHelper and the timer setup wait for
        /// it.
        /// </summary>
        private void InitializePlugin()
        {


            if (!SystemConfig.IsSetPlugin())
            {
                BaseWindow formDealPlugin = new frmDealPlugin();
                formDealPlugin.Owner = this;
                formDealPlugin.ShowDialog();
            }
        }
        /// <summary>
        /// 绑定用户数据到主窗口
        /// </summary>
        public void BindUserData(bool isfirst = true)
        {
            //换肤
            if (isfirst == false)
            {
                // The skin is reapplied only when data is rebound after the first load.
                this.Dispatcher.Invoke(() =>
                {
                    Skin.SetMainSkin();

                    CommonDeleteEvent.ESetChangeBackground("");
                });
            }
            // Column 4 collapses to Auto for personal accounts (LoginCompanyID 0) and copies
            // column 3's width for company accounts, where the tender button is shown.
            this.Dispatcher.Invoke(() =>
            {
                //用户显示
                if (UserConfig.LoginCompanyID == 0)
                {
                    btnComp.Text = "个人中心";//个人
                    btnMyTender.Visibility = Visibility.Collapsed;
                    gridtab.ColumnDefinitions[4].Width= GridLength.Auto;                
                }
                else
                {
                    btnComp.Text = "企业中心";
                    btnMyTender.Visibility = Visibility.Visible;
                    gridtab.ColumnDefinitions[4].Width = gridtab.ColumnDefinitions[3].Width;
                }

                // TopMost 0 means "keep on top", so the flag maps inverted onto the Topmost
                // property.
                if (UserConfig.TopMost == 0)
                {
                    Topmost = true;
                }
                else
                {
                    Topmost = false;
                }
            });
            // The user lookup runs off the UI thread. A guest gets a placeholder UserObj whose
            // RealName is the PC's IP, so the header still shows something.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    UserObj userobj = null;
                    if (UserConfig.LoginUserID > 0)
                    {
                        userobj = User.GetInfo(UserConfig.LoginUserID);
                    }
                    else
                    {
                        userobj = new UserObj(false);
                        userobj.RealName = AppUtility.GetPCIP();
                    }
                    var logopath = ImageUtility.GetUserLogoPath(UserConfig.LoginUserID, UserConfig.LoginCompanyID);
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            stackPanelHeader.DataContext = userobj;
                            logoFrame.IconUrl = ImageSourceHelper.GetImageSourceByFile(logopath);
                            // The user's logo is used only when online and the file exists;
                            // otherwise the default logo resource is used. The first bind shows
                            // the floating ball, and later binds only change its image.
                            if (UserConfig.IsOnLine && File.Exists(logopath))
                            {
                                if (isfirst)
                                {
                                    Ball.Show(new Bitmap(logopath));
                                }
                                else
                                {
                                    Ball.ChangeLogo(new Bitmap(logopath));
                                }
                            }
                            else
                            {
                                if (isfirst)
                                {
                                    Ball.Show(Properties.Resources.userDefaultLogo);
                                }
                                else
                                {
                                    Ball.ChangeLogo(Properties.Resources.userDefaultLogo);
                                }
                            }
                            // Attached only on the first bind, so repeated BindUserData calls do
                            // not subscribe the handlers twice.
                            if (isfirst)
                            {
                                Ball.ApplicationMenuClick += Ball_ApplicationMenuClick;
                                Ball.ToolClick += Ball_ToolClick;
                            }
                        }
                        catch (Exception)
                        { }
                  
                    });
                }
                catch (Exception)
                { }
            });
        }

        /// <summary>
        /// Serializes LAN presence events so that the existence check and the removal for one event
        /// are not mixed with another.
        /// </summary>
        private static object locklan = new object();
        /// <summary>
        /// Keeps the LAN list in step with presence events. An offline event removes the user's
        /// leaf if it is present. An online event for an unlisted user builds a LanUserObj in a
        /// background task and adds a leaf on the UI thread. Items are only read and changed inside
        /// Dispatcher.Invoke because they belong to the UI thread.
        /// </summary>
        private void MsgEvents_LanUserOnlineChangedEvent(int userId, System.Net.IPEndPoint remoteEP, bool isOnline)
        {
           try
            {
                lock (locklan)
                {
                    bool exits = false;
                    int listcount = 0;

                    this.Dispatcher.Invoke(() =>
                    {
                        listcount = this.ucLan.Items.Count;
                    });

                    if (listcount > 0)
                    {
                        TreeViewLeaf item = null;
                        this.Dispatcher.Invoke(() => { item = lanListIsExists(userId); });
                        if (item!=null)
                        {
                            exits = true;
                            if (!isOnline)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    this.ucLan.Items.Remove(item);
                                });
                            }
                        }
                    }
                    // Reached when the user was not found or the list was empty. An offline event
                    // for an unlisted user does nothing.
                    if (!exits & isOnline)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            LanUserObj lanobj = new LanUserObj();
                            UserObj userobj = null;
                            if (userId > 0)
                            {
                                userobj = User.GetUserInfoByID(userId);
                                if (userobj!=null)
                                {
                                    lanobj.CompID = userobj.CompID;
                                }
                            }
                            lanobj.LanID = userId;
                            if (userobj != null)
                            {
                                lanobj.LanName = userobj.ViewName;
                                lanobj.LanIP = remoteEP == null ? "" : remoteEP.Address.ToString();
                            }
                            else
                            {
                                lanobj.LanIP = remoteEP == null ? "" : remoteEP.Address.ToString();
                                lanobj.LanName = remoteEP == null ? "" : remoteEP.Address.ToString();
                            }
                            lanobj.isOnline = isOnline;
                            this.Dispatcher.Invoke(() =>
                            {
                                // The leaf's ID, type and subtitle are copied from the LanUserObj;
                                // lanListIsExists later matches on this leaf ID.
                                TreeViewLeaf leaf = new TreeViewLeaf();
                                leaf.ID = lanobj.ID;
                                leaf.LeafType = lanobj.LeafType;
                                leaf.DataContext = lanobj;
                                leaf.SubViewChild= lanobj.SubViewName;
                                this.ucLan.Items.Add(leaf);
                            });
                        });
                    
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Linear scan returning the first leaf with the given ID, or null. It reads UI items, so
        /// callers run it inside Dispatcher.Invoke.
        /// </summary>
        private TreeViewLeaf lanListIsExists(int userid)
        {
            foreach (var childitem in this.ucLan.Items)
            {
                TreeViewLeaf leaf =childitem as TreeViewLeaf;
                if (leaf.ID ==userid)
                {
                    return leaf;
                }
            }
            return null;
        }

        /// <summary>
        /// Subscribed in BaseWindow_Loaded. Every ESetChangeLineState call lands here.
        /// </summary>
        private void CommonDeleteEvent_SetChangeLineState(bool isonline)
        {
            SetOfflineState(isonline);
        }

        /// <summary>
        /// Taken by M_Timer_Tick so that overlapping hover-timer ticks do not both create the small
        /// card.
        /// </summary>
        private static object lockcheck = new object();
        /// <summary>
        /// 设置离线模式
        /// </summary>
        private void SetOfflineState(bool isonline = false)
        {
            // Offline: controls are disabled, the flag cleared and the network service closed.
            // Online: runs only when currently offline and automatic login is allowed. It first
            // tries a silent login with the saved name and password. If that finds no matching
            // account, it falls back to the password dialog in SetReLogin.
            lock (locklinne)
            {
                if (isonline == false)
                {
                    SetEnabledControl(false);
                    UserConfig.IsOnLine = false;
                    MsgSrv.CloseNetworkMessageService();
                }
                else
                {
                  
                    if (UserConfig.IsOnLine == false && IsCanAutoLogin)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // Stops the retry timer, so an attempt in progress is not followed by
                            // a timer reset of the flags.
                            autologintimer.Stop();
                        });
                        UserObj Useronline = LoggedUser.GetUserLoggedInfo(UserConfig.LoginUserID);
                        var loggedusername = LoggedUser.GetLoggedTextUserName(Useronline);
                        UserObj userObj = null;
                        try
                        {
                            if (Useronline != null)
                            {
                                // Logs in with the saved credentials and keeps only the returned
                                // account whose ID equals LoginUserID. No saved login info means
                                // userObj stays null and the password dialog is used.
                                var list = LoggedUser.DoLogin(loggedusername, UserConfig.PassWord);
                                if (list != null && list.Count > 0)
                                {
                                    userObj = list.Find(x => x.ID == UserConfig.LoginUserID);
                                }
                            }
                            //一旦登陆成功，要通知到服务器上
                            if (userObj != null)
                            {                                 
                                // Online is marked before the server acknowledges, so a second
                                // state event raised meanwhile finds IsOnLine true and returns
                                // without another attempt.
                                UserConfig.OfflineType = 0;
                                UserConfig.UUID = userObj.UUID;//注销后再次认证
                                UserConfig.IsOnLine = true;//已经登录
                                //主动发消息到服务器
                                MsgSrv.SendToServer(MsgType.ChangeLineState, string.Format("{0}^{1}^{2}", 1, userObj.CompID, userObj.UserAuth), () =>
                                {
                                    //重新保存一遍登录信息
                                    LoggedUser.SaveLoginInfo(userObj);
                                    SetEnabledControl(true);//启用系统
                                    CommonDeleteEvent.ESetChangeLineState(true);
                                    //启动消息主程序
                                    MsgSrv.StartNetworkMessageServiceInternal();
                                }); ;
    

                            }
                            else
                            {
                                userObj = SetReLogin(loggedusername, userObj);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure stops the poll and forces offline. The raised false
                            // event re-enters this lock on the same thread and closes the network
                            // service.
                            FlagRun = false;
                            UserConfig.IsOnLine = false;
                            CommonDeleteEvent.ESetChangeLineState(false);
                            // ExceptionUser leads to the password dialog, unless one is already
                            // showing. Any other exception blocks automatic login and starts the
                            // 30 s retry timer.
                            if (ex is ExceptionUser)
                            {
                                if (UserConfig.IsOnLine == false && UserConfig.FrmPassIsShow == false)
                                {
                                    userObj = SetReLogin(loggedusername, userObj);
                                }                                 
                            }
                            else
                            {
                                IsCanAutoLogin = false;
                                this.Dispatcher.Invoke(() =>
                                {
                                    autologintimer.Start();
                                });
                                UserConfig.OfflineType = 0;                                                            
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets FrmPassIsShow, then on the UI thread shows the password dialog modally if still
        /// offline. Dispatcher.Invoke is synchronous, so userObj set inside it is what this method
        /// returns. A cancelled dialog returns the incoming userObj and leaves FlagRun as it was.
        /// </summary>
        private UserObj SetReLogin(string loggedusername, UserObj userObj)
        {
            UserConfig.FrmPassIsShow = true;
            this.Dispatcher.Invoke(() =>
            {
                frmPassWord frmpass = new frmPassWord(loggedusername);
                frmpass.Owner = this;
                // If the client went online while waiting for the UI thread, no dialog is shown
                // and only the poll is re-enabled.
                if (UserConfig.IsOnLine == false)
                {
                    if ((bool)frmpass.ShowDialog())
                    {
                        UserConfig.OfflineType = 0;
                        UserConfig.IsOnLine = true;
                        userObj = frmpass.userlogged;
                        UserConfig.PassWord = frmpass.returnpassword;
                        UserConfig.UUID = userObj.UUID;
                        // Same server notice and callback as the silent login, but the callback
                        // also re-enables the poll.
                        MsgSrv.SendToServer(MsgType.ChangeLineState, string.Format("{0}^{1}^{2}", 1, userObj.CompID, userObj.UserAuth), () =>
                        {
                            //重新保存一遍登录信息
                            LoggedUser.SaveLoginInfo(userObj);
                            SetEnabledControl(true);//启用系统
                            CommonDeleteEvent.ESetChangeLineState(true);
                            //启动消息主程序
                            MsgSrv.StartNetworkMessageServiceInternal();
                            lock (LockRun)
                                FlagRun = true;
                        }); ;
                     
                    }
                }
                else
                {
                    lock (LockRun)
                        FlagRun = true;
                }
            });
            return userObj;
        }

        /// <summary>
        /// 设置菜单工具条是否可往用
        /// </summary>
        private void SetEnabledControl(bool isonline)
        {
            // Enables or disables the four online-only buttons. A LoginUserID below 0 (a value of
            // 0 does not qualify) also hides three buttons. The tab grid is then reshaped so
            // columns 0 and 3 share the row equally at 50* each.
            this.Dispatcher.Invoke(() =>
            {
                btnUserList.IsEnabled = isonline;
                btnCurrentMessage.IsEnabled = isonline;
                btnMyTender.IsEnabled = isonline;
                btnMessageManage.IsEnabled = isonline;
                if (UserConfig.LoginUserID < 0)
                {
                    btnUserList.Visibility = Visibility.Collapsed;
                    btnCurrentMessage.Visibility = Visibility.Collapsed;
                    btnMyTender.Visibility = Visibility.Collapsed;

                    this.gridtab.ColumnDefinitions[1].Width = new GridLength(0,GridUnitType.Star);
                    this.gridtab.ColumnDefinitions[2].Width = new GridLength(0,GridUnitType.Star);
                    this.gridtab.ColumnDefinitions[4].Width =new GridLength(0,GridUnitType.Star);
                    this.gridtab.ColumnDefinitions[0].Width =new GridLength(50, GridUnitType.Star);
                    this.gridtab.ColumnDefinitions[3].Width = new GridLength(50, GridUnitType.Star);
                }
            });
        }

        /// <summary>
        /// 修改背景
        /// </summary>
        private void ChangeBackground(string skin)
        {
            // Handler for SetChangeBackground; applies the named skin to this window.
            Skin.SetWindowBackground(this, skin);
        }

        /// <summary>
        /// 修改提示
        /// </summary>
        private void CommonDeleteEvent_SetChangeMsgNotice()
        {
            // Reapplies the inverted TopMost setting after the setting changes.
            if (UserConfig.TopMost == 0)
            {
                Topmost = true;
            }
            else
            {
                Topmost = false;
            }
        }

        /// <summary>
        /// The ball passes the clicked tool as object; it must be a PluginObj, or the cast throws.
        /// </summary>
        private void Ball_ToolClick(object sender, object toolKey)
        {
            PluginOper oper = new PluginOper();
            oper.Run((PluginObj)toolKey);
        }

        /// <summary>
        /// Menu types other than Main and Exit are ignored.
        /// </summary>
        private void Ball_ApplicationMenuClick(object sender, MenuType menuType)
        {
            switch (menuType)
            {
                case MenuType.Main:
                    ShowMain();
                    break;
                case MenuType.Exit:
                    doexit();
                    break;
            }
        }

        #region 搜索框

        /// <summary>
        /// Clicking the search placeholder switches to search mode and shows recent searches.
        /// </summary>
        private void borderSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainSearchVisible(true);
        }

        //输入搜索关键词，查询
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While an input method is composing, TextChanged is skipped and
            // txtSearch_PreviewTextInput runs the search instead. Without this, each partial
            // composition would start a search.
            if (IsInputChinese) return;
            if (UserConfig.IsOnLine)
            {
                // Clearing the box leaves search mode and restores the tab area.
                if (txtSearch.Text == "")
                {
                    MainSearchVisible(false);
                   
                    return;
                }

                // Search mode: the results panel replaces the tab grid and the search icon becomes
                // a close button. It only runs while online.
                borderSearch.Visibility = Visibility.Collapsed;
                txtSearch.Focus();
                mainsearch.BindSearch(txtSearch.Text);
                txtSearch.RightImageUrl = "images/search_close.png";
                bordertopline.Visibility = Visibility.Collapsed;

                //隐藏功能
                gridtab.Visibility = Visibility.Collapsed;          
                mainsearch.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Set by PreviewKeyDown when the key is ImeProcessed, meaning the keystroke belongs to an
        /// input-method composition.
        /// </summary>
        bool IsInputChinese = false;
        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.ToString() == "ImeProcessed")
            {
                IsInputChinese = true;
            }
            else
            {
                IsInputChinese = false;
            }
        }

        /// <summary>
        /// Counterpart of txtSearch_TextChanged for input-method typing. It runs the same search
        /// steps when a composition produces text input.
        /// </summary>
        private void txtSearch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsInputChinese) return;
            if (UserConfig.IsOnLine)
            {
                if (txtSearch.Text == "")
                {
                    MainSearchVisible(false);

                    return;
                }

                borderSearch.Visibility = Visibility.Collapsed;
                txtSearch.Focus();
                mainsearch.BindSearch(txtSearch.Text);
                txtSearch.RightImageUrl = "images/search_close.png";
                bordertopline.Visibility = Visibility.Collapsed;
                //隐藏功能
                gridtab.Visibility = Visibility.Collapsed;
                mainsearch.Visibility = Visibility.Visible;
            }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the web search page in the browser, with the typed text and "&app=shop"
            // appended to the query URL.
            if (e.Key == Key.Return && txtSearch.Text!= "")
            {
                AppUtility.OpenUrl(InterfaceUrl.IMainSearch + txtSearch.Text + "&app=shop");
            }
        }
        //点击右边按钮
        private void txtSearch_RightImageButtonClick(object sender, RoutedEventArgs e)
        {
            // Only clears the search when the box has focus; a click at any other time is ignored.
            if (txtSearch.IsFocused)
            {
                MainSearchVisible(false);
            }
        }

        //控制搜索框及联系客服按钮显示与否
        private void MainSearchVisible(bool isfoucus)
        {
            // Switching on moves focus into the box, and while online shows recent searches over
            // the tab grid. Switching off empties the box, moves focus back to the window and
            // restores the placeholder, the top line and the tabs.
            if (isfoucus)
            {
                borderSearch.Visibility = Visibility.Collapsed;
                txtSearch.Focus();
                txtSearch.RightImageUrl = "images/search_close.png";
                if (UserConfig.IsOnLine)
                {
                    mainsearch.BindRecent();
                    mainsearch.Visibility = Visibility.Visible;
                    bordertopline.Visibility = Visibility.Collapsed;
                    //隐藏功能
                    gridtab.Visibility = Visibility.Collapsed;                    
                }
            }
            else
            {             
                borderSearch.Visibility = Visibility.Visible;
                txtSearch.Text = "";
                this.Focus();
               
                txtSearch.RightImageUrl = "images/search.png";
                bordertopline.Visibility = Visibility.Visible;
                //隐藏功能
                gridtab.Visibility = Visibility.Visible;               
                mainsearch.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        private void InitializeNotify()
        {
            // Tray icon with "open" and "exit" items; a double-click also opens the main panel.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = new System.Drawing.Icon(ImageUtility.GetExeIconPath());

            WinForm.MenuItem menuItem1 = new WinForm.MenuItem("打开主面板");
            menuItem1.Click += Open_Click;
            WinForm.MenuItem menuItem2 = new WinForm.MenuItem("退出程序");
            menuItem2.Click += Exit_Click;

            WinForm.MenuItem[] childen = new WinForm.MenuItem[] { menuItem1, menuItem2 };
            notifyIcon.ContextMenu = new WinForm.ContextMenu(childen);

            notifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;

            notifyIcon.Visible = true;
        }

        private void InitializeProtocol()
        {
            try
            {
                var pipeServer = new NamedPipeServerStream("MDUserDefinedProtocol" + UserConfig.LoginMelvaria, PipeDirection.InOut, 10);
                pipeServer.WaitForConnection();
                while (pipeServer.CanRead)
                {
                    // Rebuilds the server after a client has gone, so the next link can connect.
                    if (!pipeServer.IsConnected)
                    {
                        pipeServer = new NamedPipeServerStream("MDUserDefinedProtocol" + UserConfig.LoginMelvaria, PipeDirection.InOut, 10);
                        pipeServer.WaitForConnection();
                    }

                    StreamReader sr = new StreamReader(pipeServer);
                    string sLine = sr.ReadLine();
                    // 对方没发就断开，或不是 md://message/?action=<类型>&<名>=<值> 的链接：不处理，等下一个
                    if (sLine == null || !System.Text.RegularExpressions.Regex.IsMatch(sLine, @"^md://message/\?action=[^&=]*&[^&=]*="))
                    {
                        pipeServer.Close();
                        continue;
                    }
                    var readResult = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(sLine));
                    readResult = readResult.Substring(14);
                    string[] args = readResult.Split('&');
                    fromtype = args[0].Split('=')[1];
                    // Takes everything after "action=<type>&". In the example, IndexOf finds
                    // "action=talk" at 0, and skipping its 11 characters plus the '&' leaves
                    // "melvaria=123".
                    fromargs = readResult.Substring(readResult.IndexOf("action=" + fromtype) + ("action=" + fromtype).Length + 1);
                    pipeServer.Close();
                    sr.Close();

                    Thread Msg = new Thread(ShowMsg);
                    Msg.Start();
                }
            }
            catch (IOException)
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageBoxEx.Show("启动异常!", "程序启动", MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.Close();
                });
            }
        }

        /// <summary>
        /// Runs on its own thread and reads the shared fromtype and fromargs when it starts.
        /// melvaria is the value of the first name=value pair, so "melvaria=123&amp;x=1" gives
        /// "123". UI work is marshalled through Dispatcher.Invoke. Each recognized type opens a
        /// different window or tool; an unknown type does nothing.
        /// </summary>
        private void ShowMsg()
        {
            var args = fromargs.Split('&')[0];
            var melvaria = args.Split('=')[1];

            if (fromtype == "md")
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // Starts the plugin program with one URL-encoded argument: the value followed by
                // tab-separated fields.
                process.StartInfo.FileName = MdUtility.StartupPath+"Plugin\\0109\\mdofflindb.exe";
                process.StartInfo.Arguments = AppUtility.UrlEncoder(melvaria + "\t0\t0\t0\t0\tlx");

                process.Start();
            }
            if (fromtype == "talk")
            {
                // The same value is looked up both as a company and as a user. Each match opens a
                // chat, so both can open.
                var obj = Company.GetCompanyInfoByMelvaria(melvaria);
                var userobj = User.GetUserObjLevel1ByMelvaria(melvaria);

                this.Dispatcher.Invoke(() =>
                {
                    if (obj != null)
                    {
                        ChatUtility.StartChat(0, obj.ID);
                    }
                    if (userobj != null)
                    {
                        ChatUtility.StartChat(userobj.ID,0);
                    }
                });
            }

            if (fromtype == "resource")
            {
                this.Dispatcher.Invoke(() =>
                {
                    frmJoinMyRes frm = new frmJoinMyRes(melvaria);
                    frm.Show();
                });
            }
            if (fromtype == "download")
            {
                this.Dispatcher.Invoke(() =>
                {
                    // This type receives the whole argument string instead of the single value,
                    // and the window is shown only if it reports IsShow.
                    frmDownloadModel frm = new frmDownloadModel(fromargs);
                    if (frm.IsShow)
                    {
                        frm.Show();
                    }
                });
            }

            if (fromtype == "friend")
            {
                this.Dispatcher.Invoke(() =>
                {
                    frmFriendApply frm = new frmFriendApply(melvaria);
                    frm.Show();
                });
            }

            if (fromtype == "offlinepackage")
            {
                this.Dispatcher.Invoke(() =>
                {
                    var arg = fromargs.Split('&');
                    // Recomputes the same first value as melvaria and uses it as the package ID.
                    string id = arg[0].Split('=')[1];

                    frmDownLoad frm = new frmDownLoad(id);
                    frm.Title = "下载企业离线包";

                    if (frm.IsShow)
                    {
                        frm.Show();
                    }
                });
            }

            if (fromtype == "plugin")
            {
                this.Dispatcher.Invoke(() =>
                {
                    frmDownLoadPlugin frm = new frmDownLoadPlugin(melvaria);
                    frm.Show();
                });
            }

            if (fromtype == "mp")
            {
                this.Dispatcher.Invoke(() =>
                {
                    frmImportTool importframe = new frmImportTool()
                    {
                        PluginPath = melvaria
                    };
                    importframe.Show();
                });
            }

            if (fromtype == "mu")
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Asks before updating, because the update closes this program at once.
                    if (MessageBoxEx.Show("此操作会立刻关闭迈迪设计宝，您确认现在就进行升级操作吗？", "迈迪设计宝升级",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                        {
                            Arguments = "Update \"" + melvaria.Replace("\"", "").TrimEnd('\\') + "\"",
                            FileName = MdUtility.StartupPath + "bimport.exe",
                            UseShellExecute = false,
                            CreateNoWindow = true
                        });
                        Environment.Exit(0);
                    }
                });
            }
        }

        /// <summary>
        /// Tray "exit" ignores CloseType and always ends the process after stopping messaging and
        /// plugins. Hiding the icon first keeps it from lingering in the tray.
        /// </summary>
        private void Exit_Click(Object sender, System.EventArgs e)
        {
            notifyIcon.Visible = false;
            MsgSrv.CloseMessageService();
            ClosePlugin();
            Environment.Exit(0);
        }

        private void Open_Click(Object sender, System.EventArgs e)
        {
            ShowMain();
        }

        private void ShowMain()
        {
            this.Show();
            this.WindowState = WindowState.Normal;
            this.Activate();
            // Called with null arguments so that a window hidden at a screen edge is slid back
            // into view.
            Window_MouseEnter(null, null);
        }

        private void NotifyIcon_MouseDoubleClick(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowMain();
        }

        private void CommonDeleteEvent_SetChangeUserLogo()
        {
            //换头像或昵称光环后需要更新主面版
            logoFrame.IconUrl = ImageSourceHelper.GetImageSourceByFile(ImageUtility.GetUserLogoPath(UserConfig.LoginUserID, UserConfig.LoginCompanyID));
        }

        private void CommonDeleteEvent_SetChangeUserInfo()
        {
            // Reloads the user off the UI thread and rebinds the header.
            Task.Factory.StartNew(() =>
            {
                var userobj = User.GetInfo(UserConfig.LoginUserID);
                this.Dispatcher.Invoke(() =>
                {
                    stackPanelHeader.DataContext = userobj;
                });
            });
        }

        private void btnSystemConfig_click(object sender, RoutedEventArgs e)
        {
            //系统配置
            SingleWindowHelper.Show(new frmSysConfig());
        }

        private void btnMessageManage_Click(object sender, RoutedEventArgs e)
        {
            SingleWindowHelper.Show(new frmChatHistory());
        }

        /// <summary>
        /// Rebuilds a 600 ms repeating timer on each enter. Each tick re-shows and repositions the
        /// card for as long as the pointer stays over the logo.
        /// </summary>
        private void logoFrame_MouseEnter(object sender, MouseEventArgs e)
        {
            IsCanShow = true;
            timerCheckVisible.Close();
            timerCheckVisible.Dispose();
            timerCheckVisible = new System.Timers.Timer();
            timerCheckVisible.Interval = 600d;
            timerCheckVisible.Elapsed += M_Timer_Tick;
            timerCheckVisible.Start();
        }

        private void logoFrame_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing IsCanShow makes any tick already queued do nothing.
            IsCanShow = false;
            timerCheckVisible.Stop();
            if (this.m_frmPersonSmallCard != null)
            {
                this.m_frmPersonSmallCard.SetHide();
            }
        }

        private bool IsCanShow = false;
        private System.Timers.Timer timerCheckVisible = new System.Timers.Timer();
        /// <summary>
        /// May run on several pool threads; lockcheck keeps the card from being created twice. The
        /// card is created and loaded lazily on the first tick, then reused.
        /// </summary>
        private void M_Timer_Tick(object sender, EventArgs e)
        {
            lock (lockcheck)
            {
                if (IsCanShow)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        if (this.m_frmPersonSmallCard == null)
                        {
                            this.m_frmPersonSmallCard = new frmPersonSmallCard();
                            this.m_frmPersonSmallCard.LoadUserInfo(UserConfig.LoginUserID);
                        }
                        if (this.m_frmPersonSmallCard.Visibility != Visibility.Visible)
                            this.m_frmPersonSmallCard.Visibility = Visibility.Visible;

                        this.SetPersonSmallPartPosition();
                    });
                }
            }
        }
        /// <summary>
        /// Aligns the card's top with the logo's vertical offset in the window. The card sits to
        /// the left of the main window, overlapping by 15 px: Left 500 with a card 300 wide puts
        /// the card at 215.
        /// </summary>
        private void SetPersonSmallPartPosition()
        {
            var topheight = logoFrame.Margin.Top;
            topheight += mainDockPanel.Margin.Top;
            this.m_frmPersonSmallCard.Top = topheight + this.Top;
            this.m_frmPersonSmallCard.Left = this.Left - this.m_frmPersonSmallCard.Width + 15;
        }

        private void logoFrame_Click(object sender, RoutedEventArgs e)
        {
            // Stops the hover card from appearing on the next tick while the big card is opened.
            IsCanShow = false;
            if (UserConfig.LoginUserID > 0)
            {
                frmPersonBigCard frmPerson = new frmPersonBigCard(UserConfig.LoginUserID);
                frmPerson.UserPropertyChanged += PersonBigCard_UserPropertyChanged;
                SingleWindowHelper.Show(frmPerson);
            }
        }

        private void PersonBigCard_UserPropertyChanged(object sender, EventArgs e)
        {
            CommonDeleteEvent_SetChangeUserInfo();
        }

        private void btnToolSet_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls the content area to section 0; the other tab buttons use sections 1 to 4.
            container.ScrollInView(0);          
        }
        private void btnUserList_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(1);          
        }

        private void btnCurrentMessage_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(2);          
        }

        private void btnLan_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(3);           
        }

        private void btnMyTender_Click(object sender, RoutedEventArgs e)
        {
            // Section 4 also loads bidding data before it is shown.
            container.ScrollInView(4);        
            tender.InitBiddingData();
            ShowOrHiddenContent(Visibility.Visible);
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is always cancelled; doexit decides between ending the process and hiding,
            // after the position is saved.
            e.Cancel = true;

            UserSysConfig.SaveMainLocation(this.Left, this.Top);
            doexit();


        }

        /// <summary>
        /// Kills each tracked plugin process. A failure, such as a process that already exited, is
        /// ignored so the rest are still killed.
        /// </summary>
        private void ClosePlugin()
        {
            foreach (var process in PluginOper.pluginProc)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception)
                {
                }
            }

        }
        public void doexit()
        {
            try
            {
                //0-关闭程序，1-隐藏主面板
                if (UserConfig.CloseType == 0)
                {
                    // CloseType 0 ends the program: hide, stop messaging, kill plugins, remove the
                    // tray icon, exit. Any other value only hides the window, leaving the tray
                    // icon as the way back.
                    this.Hide();
                    MsgSrv.CloseMessageService();
                    ClosePlugin();
                    notifyIcon.Visible = false;
                    Environment.Exit(0);
                }
                else
                {
                    this.Hide();
                }
            }
            catch (Exception)
            {
                // An error while closing still ends the process.
                Environment.Exit(0);
            }

        }
        private void btnFindComp_Click(object sender, RoutedEventArgs e)
        {
            Card.ShowSearch();
        }

        private void btnSupportHelp_Click(object sender, RoutedEventArgs e)
        {
            // UserType 1 accounts are told the service is for companies only; no request is made.
            if (UserConfig.UserType == 1)
            {
                MessageBoxEx.Show("您好，建模支持服务只对企业用户开放。", "建模支持", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Queries whether the company has modelling support. A State of "1" opens the support
            // window; any other State shows the server's Message text. Failures are swallowed.
            string url = InterfaceUrl.GetApiUrl(InterfaceUrl.IsModelSupport, string.Format("compid={0}", UserConfig.LoginCompanyID));
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    var jsonObj = WebAPI.Get(url);
                    if (MdConvert.ToString(jsonObj.Get("State")) == "1")
                    {
                        SingleWindowHelper.Show(new frmSupport() { Tag = "SupportHelp" });

                    }
                    else
                    {
                        MessageBoxEx.Show(MdConvert.ToString(jsonObj.Get("Message")), "建模申请", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception) { }
            });
        }

        private void BaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsLoaded)
                ShowOrHiddenContent(Visibility.Collapsed);

            // Keeps the search panel 20 px narrower and 180 px shorter than the window: 300×700
            // gives 280×520.
            mainsearch.Width = this.Width - 20;
            mainsearch.Height = this.Height - 180;
        }

        private void ShowOrHiddenContent(Visibility sState)
        {
            
        }

        #region 自动吸附窗边
        /// <summary>
        /// Dragging clears any dock state and turns resizing off during the drag. A maximized
        /// window is restored first. DragMove returns when the button is released, so DockWindow
        /// sees the final position before the resize grip is restored.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AppSet.DockDirect = 0;
                this.ResizeMode = ResizeMode.NoResize;

                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                    this.DragMove();
                }
                else
                {
                    this.DragMove();
                }
                DockWindow();
                
                this.ResizeMode = ResizeMode.CanResizeWithGrip;
            }
            catch (Exception ex){ Console.WriteLine("移动窗体-->"+ex.Message); }
           
        }

        /// <summary>
        /// Slides a docked window back into view, keeping only the shadow off screen. DockDirect 1
        /// is the left edge, 2 the top and 3 the right.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (AppSet.DockDirect == 1)
            {
                this.Left = -ShadowWidth;
            }
            else if (AppSet.DockDirect == 2)
            {
                this.Top = -ShadowWidth;
            }
            else if (AppSet.DockDirect == 3)
            {
                this.Left = SystemParameters.PrimaryScreenWidth - this.Width + ShadowWidth;
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            HideDockWindow();
        }

        /// <summary>
        /// Checks the right edge first, then the top, then the left. With a screen 1920 wide and a
        /// window 300 wide, any Left from 1620 docks right at 1620 + ShadowWidth. A position
        /// touching no edge leaves DockDirect 0 and clears IsStopResize.
        /// </summary>
        private void DockWindow()
        {
            if (this.Left >= SystemParameters.PrimaryScreenWidth - this.Width)
            {
                AppSet.DockDirect = 3;
                this.Left = SystemParameters.PrimaryScreenWidth - this.Width + ShadowWidth;
            }
            else if (this.Top <= 0)
            {
                AppSet.DockDirect = 2;
                this.Top = -ShadowWidth;
            }
            else if (this.Left <= 0)
            {
                AppSet.DockDirect = 1;
                this.Left = -ShadowWidth;
            }

            if (AppSet.DockDirect == 0)
            {
                IsStopResize = false;
            }
        }

        /// <summary>
        /// DeskDock 1 keeps a docked window fully visible. Otherwise the window is moved almost
        /// fully off screen, leaving ShadowWidth + 3 px showing; at ShadowWidth 11 that is 14 px, 3
        /// px past the shadow, which the pointer can reach to bring it back.
        /// </summary>
        private void HideDockWindow()
        {
            if (UserConfig.DeskDock == 1) return;
            
            if (AppSet.DockDirect != 0)
            {
                this.IsStopResize = true;
            }

            if (AppSet.DockDirect == 1)
            {
                this.Left = ShadowWidth + 3 - this.Width;
            }
            else if (AppSet.DockDirect == 2)
            {
                this.Top = ShadowWidth + 3 - this.Height; ;
            }
            else if (AppSet.DockDirect == 3)
            {
                this.Left = SystemParameters.PrimaryScreenWidth - ShadowWidth - 3;
            }
        }
        #endregion

        private void BaseWindow_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window, leaving the tray icon and the floating ball to reopen
            // it.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Hide();
            }
        }

        private void BaseWindow_SkinButtonClick(object sender, RoutedEventArgs e)
        {
            var skin = new Config.frmSkin();
            // Opens the skin picker 10 px over the window's left edge when it fits on screen;
            // otherwise it opens over the right edge.
            if (this.Left - skin.Width + 10 > 0)
            {
                skin.Left = this.Left - skin.Width + 10;
                skin.Top = this.Top;
            }
            else
            {
                skin.Left = this.Left + this.Width - 10;
                skin.Top = this.Top;
            }
            SingleWindowHelper.Show(skin);
        }

        //微博
        private void btnMDWeb_Click(object sender, RoutedEventArgs e)
        {
            AppUtility.JumpAutoLoginUrl(InterfaceUrl.IMDW);
        }

        //企业中心
        private void btnComp_Click(object sender, RoutedEventArgs e)
        {
            if (UserConfig.LoginCompanyID > 0)
            {
                // Company accounts go to the company center; others go to the personal center.
                AppUtility.JumpAutoLoginUrl(InterfaceUrl.ICompInfoCenter);
            }
            else
            {
                AppUtility.JumpAutoLoginUrl(InterfaceUrl.IPersonalInfoCenter);
            }
        }

        //企业查找
        private void btnCompFind_Click(object sender, RoutedEventArgs e)
        {
            Card.ShowSearch();
        }

        //转型升级
        private void btnRecom_Click(object sender, RoutedEventArgs e)
        {
            // Opens a help page from the main HTTP server in the default browser.
            System.Diagnostics.Process.Start(AppUtility.MdHttpServer() + "help/mdwwu.html");
        }

        //优秀案例
        private void btnJoinin_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(AppUtility.MdHttpServer() + "help/mdwliu.html");
        }

        //视频专区
        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed external address in the default browser.
            System.Diagnostics.Process.Start("http://www.video-portal.example/");
        }


        public frmWait wait = null;
        /// <summary>
        /// Reuses the existing wait window while it is loaded; in that case waitcontent is not
        /// applied. A new window is made only when none exists or the old one has unloaded. If
        /// showing throws, a fresh window is created and owned but not shown.
        /// </summary>
        public void ShowWait(string waitcontent)
        {
            try
            {
                if (wait == null)
                {
                    wait = new frmWait(waitcontent);
                }
                else
                {
                    if (wait.IsLoaded == false)
                    {
                        wait = new frmWait(waitcontent);
                    }
                }
                wait.Owner = this;
                wait.Show();
            }
            catch (Exception ex)
            {
                wait = new frmWait(waitcontent);
                wait.Owner = this;
            }
        }

        private void initSupportHelper()
        {
            // Shows the support button only for logged-in users.
            if (UserConfig.LoginUserID > 0)
            {
                btnSupportHelp.Visibility = Visibility.Visible;
            }
            else
            {
                btnSupportHelp.Visibility = Visibility.Collapsed;
            }
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // Opens the feedback window through SingleWindowHelper.
            SingleWindowHelper.Show(new frmFeedback());
        }
    }
}
