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
                    var userItem = new ucLogindUser(users[i]);
                    userItem.MouseDoubleClick += Ucloginduser_MouseDoubleClick;
                    listbox.Items.Add(userItem);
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
