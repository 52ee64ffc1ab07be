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
                // At most one of these rewrites applies, since a path can end in only one of the
                // three extensions.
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
            string melvariaNumber = string.Empty;
            for (int i = 0; i < users.Count; i++) {
                newmutex = false;
                // The mutex is new only when no other process holds this name; a new one is
                // released and disposed at once, while an existing one counts that user as running
                // and keeps the number for the pipe name.
                mutex = new Mutex(true, users[i].MelvariaNumber, out newmutex);

                if (newmutex) {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                } else {
                    mutexcount++;
                    melvariaNumber = users[i].MelvariaNumber;
                }

            }

            //没有登录用户时
            if (mutexcount == 0) {
                // The link is passed as the single argument, and this process exits without
                // waiting for the login program.
                StartLogin(e.Args[0]);
                Shutdown();
            }

            //只有一个登录成功的用户时
            if (mutexcount == 1) {
                // Connect without a timeout waits until that user's instance has the pipe ready; a
                // failure while connecting or writing shows the error box and then still reaches
                // Shutdown.
                using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(@"MDUserDefinedProtocol" + melvariaNumber)) {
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
                // No Shutdown here, so the process stays alive while the chooser is open.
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
        /// Quotes the argument by Windows command-line rules: backslashes are counted and doubled
        /// only before a quote or the closing quote. So a\b stays "a\b", a\"b becomes "a\\\"b" and
        /// C:\dir\ becomes "C:\dir\\".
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
            // The first colour from the skin image becomes the default background; if the analysis
            // returns nothing, a fixed opaque colour is used with the same path.
            var colors = Galrarix.Statistics.PrincipalColorAnalysis(path, 1, 24);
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
