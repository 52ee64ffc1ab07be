namespace Galrarix.B {
    using System;
    using System.Text;
    using System.Linq;
    using System.Data;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Galrarix.Wpf;
    using Galrarix.Wpf.Utility;
    using System.Resources;

    /// <summary>
    /// ucLogindUser.xaml 的交互逻辑
    /// </summary>
    public partial class ucLogindUser : ListBoxItem {
        public ucLogindUser() {
            InitializeComponent();

        }

        public ucLogindUser(UserObj obj) {
            InitializeComponent();
            // Tag carries the UserObj that StartProtocol reads back to build the pipe
            // name.
            Tag = obj;

            // The logo path is looked up on a worker thread. The controls belong to the UI thread,
            // so all updates to them go through Dispatcher.Invoke.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                string logopath = ImageUtility.GetUserLogoPath(obj.ID, obj.CompID, false, "");
                Dispatcher.Invoke(new Action(() => {
                    logoFrame.Background = new ImageBrush(Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(logopath));
                    if (obj != null) {
                        txtUserName.Text = obj.ViewName;
                        txtUserMelvaria.Text = obj.MelvariaNumber;
                    }
                }));
            });

        }
    }
}

namespace Galrarix.B {
    using System;
    using System.Text;
    using System.Linq;
    using System.Data;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Galrarix.Wpf.Controls;
    using System.Security.Cryptography;
    using System.Threading;
    using System.IO.Pipes;

    /// <summary>
    /// frmChooseLogindUser.xaml 的交互逻辑
    /// </summary>
    public partial class frmChooseLogindUser : BaseWindow {
        Mutex mutex;

        private string transartgs = string.Empty;

        public frmChooseLogindUser() {
            InitializeComponent();
        }

        public frmChooseLogindUser(string args) {
            InitializeComponent();
            transartgs = args;
        }

        /// <summary>
        /// Lists only the users whose client is running. Each name is probed the same way OnStartup
        /// probes it.
        /// </summary>
        private void LoadLogindUserList() {
            List<UserObj> users = LoggedUser.GetList();

            for (int i = 0; i < users.Count; i++) {
                bool newmutex = false;
                mutex = new Mutex(true, users[i].MelvariaNumber.ToString(), out newmutex);

                // A new mutex means no client holds this user's name. This process now owns it, so
                // it must release and dispose it at once.
                if (newmutex) {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                } else {
                    var idboueobj = new ucLogindUser(users[i]);
                    idboueobj.MouseDoubleClick += Ucloginduser_MouseDoubleClick;
                    listbox.Items.Add(idboueobj);
                }
            }

            // Selecting the first entry lets OK work without a click first.
            if (listbox.Items.Count > 0) {
                listbox.SelectedIndex = 0;
            }

        }

        private void Ucloginduser_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            ucLogindUser obj = (ucLogindUser)sender;
            StartProtocol(obj);
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Closing the window ends the process at once, so no link is sent.
            Environment.Exit(0);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e) {
            LoadLogindUserList();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            ucLogindUser obj = listbox.SelectedItem as ucLogindUser;
            if (obj != null) {
                StartProtocol(obj);
            }
        }

        /// <summary>
        /// The process always exits after one attempt, whether or not the send succeeded.
        /// </summary>
        private void StartProtocol(ucLogindUser selectuser) {
            // The pipe name must match the one the user's running client listens on.
            using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(@"MDUserDefinedProtocol" + ((UserObj)selectuser.Tag).MelvariaNumber)) {
                try {
                    // Connect has no timeout and waits until the client's pipe server is
                    // listening.
                    pipeStream.Connect();
                    byte[] message = Encoding.UTF8.GetBytes(transartgs);
                    // The link is written as raw UTF-8 with no length or terminator. Closing the
                    // stream is the only end marker.
                    pipeStream.Write(message, 0, message.Length);
                } catch (Exception) {
                    Galrarix.MessageBoxEx.Show("程序出现异常,修复注册表之后重试.", "异常");
                }

            }

            Environment.Exit(0);
        }
    }
}

namespace Galrarix.B.Protocol {
    using System;
    using System.Windows;
    using System.Resources;
    using System.Windows.Resources;
    using Galrarix.Wpf;
    using Galrarix.Wpf.Utility;
    using System.Linq;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO.Pipes;
    using System.Text;
    using System.Threading;


    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application {

        Mutex mutex;
        protected override void OnStartup(StartupEventArgs e) {
            //没有链接时无可转交
            if (e.Args.Length == 0) {
                Shutdown();
                return;
            }
            //触发协议          
            if (!e.Args[0].Contains("md://message/?action")) {
                if (e.Args[0].EndsWith(".mp")) {
                    e.Args[0] = "md://message/?action=mp&path=" + e.Args[0];
                }
                if (e.Args[0].EndsWith(".md")) {
                    e.Args[0] = "md://message/?action=md&path=" + e.Args[0];
                }
                if (e.Args[0].EndsWith(".mu")) {
                    e.Args[0] = "md://message/?action=mu&path=" + e.Args[0];
                }
            }

            LoadConfigInfo();

            bool newmutex = false;
            DB.InitializeDatabase.InitializeSystemConfig();
            List<UserObj> users = LoggedUser.GetList();
            int mutexcount = 0;
            string mutexmdtnumber = string.Empty;
            for (int i = 0; i < users.Count; i++) {
                newmutex = false;
                // If createdNew comes back false, another process already holds this user's name,
                // which means that user is signed in.
                mutex = new Mutex(true, users[i].MelvariaNumber, out newmutex);

                if (newmutex) {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                } else {
                    mutexcount++;
                    // When exactly one user is found, this holds that user's number.
                    mutexmdtnumber = users[i].MelvariaNumber;
                }

            }

            //没有登录用户时
            if (mutexcount == 0) {
                StartLogin(e.Args[0]);
                Shutdown();
            }

            //只有一个登录成功的用户时
            if (mutexcount == 1) {
                using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(@"MDUserDefinedProtocol" + mutexmdtnumber)) {
                    try {
                        pipeStream.Connect();
                        byte[] message = Encoding.UTF8.GetBytes(e.Args[0]);
                        pipeStream.Write(message, 0, message.Length);
                    } catch (Exception) {
                        Galrarix.MessageBoxEx.Show("程序出现异常,修复注册表之后重试.", "异常");
                    }
                }
                Shutdown();
            }

            //有多个用户登录成功时,选择用户
            if (mutexcount > 1) {
                frmChooseLogindUser frm = new frmChooseLogindUser(e.Args[0]);
                this.MainWindow = frm;
                frm.Show();
            }

        }

        private static bool IsMainExeRunning() {
            Process[] pss = Process.GetProcessesByName("evtafen");
            if (pss.Length == 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// UseShellExecute is false, so FileName has to be a full path. It is built from the base
        /// directory, which ends in a separator.
        /// </summary>
        private static void StartLogin(string args) {
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo {
                FileName = AppDomain.CurrentDomain.BaseDirectory + "evtafen.exe",
                Arguments = QuoteArgument(args),
                UseShellExecute = false
            };
            process.Start();
        }

        /// <summary>
        /// Follows the Windows argument-parsing rules. A run of backslashes is doubled and escaped
        /// before a quote, doubled before the closing quote, and left as is elsewhere. For example,
        /// a\"b becomes "a\\\"b" and C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string arg) {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                if (c == '"') {
                    sb.Append('\\', backslashes * 2 + 1);
                } else {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }


        private void ApplicationExit(object sender, ExitEventArgs e) {
        }

        private void LoadConfigInfo() {

            var path = MdUtility.StartupPath + @"skin\skin06.png";
            var colors = Galrarix.Statistics.PrincipalColorAnalysis(path, 1, 24);
            // If the skin image yields no principal color, the fixed fallback color is used.
            if (colors.Count > 0) {
                var colorinit = Galrarix.Statistics.IntToColor(colors[0].Color);
                WinConfig.SetDefaultBackground(System.Windows.Media.Color.FromArgb(colorinit.A, colorinit.R, colorinit.G, colorinit.B), path);
            } else {
                WinConfig.SetDefaultBackground(System.Windows.Media.Color.FromArgb(255, 168, 120, 0), path);
            }
            WinConfig.DefaultIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/logo.png"));

        }
    }
}
