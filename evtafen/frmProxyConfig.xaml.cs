/*
 * Edits the SOCKS5 and HTTP proxy settings. On load, each section is filled from AppConfig when
 * its status is 0 and is disabled otherwise, and each check box toggles whether its section can be
 * edited. OK validates every ticked section and copies the ticked sections into a SystemConfigObj.
 * It then saves that object through SystemConfig and reloads AppConfig from the stored
 * configuration. The SOCKS5 test button runs the same validation and then tries a connection
 * through the proxy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Galrarix.B.Config;

namespace Galrarix.B
{
    /// <summary>
    /// frmProxyConfig.xaml 的交互逻辑
    /// </summary>
    public partial class frmProxyConfig : Galrarix.Wpf.Controls.BaseWindow
    {
        public frmProxyConfig()
        {
            InitializeComponent();
        }

        void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeData();
        }

        void InitializeData()
        {
            // A status of 0 means the proxy is on; it is the same 0 that this form writes as
            // StartProxy when the box is ticked.
            if(AppConfig.Socket5ProxyStatus==0)
            {
                chkProxy.IsChecked = true;
                txtProxyIP.Text = Galrarix.MdConvert.ToString(AppConfig.Socket5ProxyAddress, "");
                txtProxyPort.Text = Galrarix.MdConvert.ToString(AppConfig.Socket5ProxyPort.ToString(), "");
                txtProxyUserName.Text = Galrarix.MdConvert.ToString(AppConfig.Socket5ProxyUser, "");
                txtProxyPassWord.Text = Galrarix.MdConvert.ToString(AppConfig.Socket5ProxyPass, "");
            }
            else
            {
                // With the proxy off, this section stays disabled until chkProxy is ticked.
                borderProxy.IsEnabled = false;
            }
            if (AppConfig.HttpProxyStatus == 0)
            {
                chkHttp.IsChecked = true;
                txtHttpIP.Text = Galrarix.MdConvert.ToString(AppConfig.HttpProxyAddress, "");
                txtHttpPort.Text = Galrarix.MdConvert.ToString(AppConfig.HttpProxyPort, "");
                txtHttpUserName.Text = Galrarix.MdConvert.ToString(AppConfig.HttpProxyUser, "");
                txtHttpPassWord.Text = Galrarix.MdConvert.ToString(AppConfig.HttpProxyPass, "");
            }
            else
            {
                borderHttp.IsEnabled = false;
            }
       }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The check short-circuits: if the SOCKS5 section fails, the HTTP section is not
            // checked, so each click shows at most one warning.
            if (!this.ValidateProxy() || !this.ValidateHttp())
                return;


            // An unticked section leaves its fields in objCfg at the new object's defaults, so its
            // StartProxy or StartHttp is not set to 0.
            SystemConfigObj objCfg = new SystemConfigObj();
            if (this.chkProxy.IsChecked == true)
            {
                objCfg.StartProxy = 0;
                objCfg.ProxyAddress = txtProxyIP.Text.Trim();
                objCfg.ProxyPort = Galrarix.MdConvert.ToInt32(txtProxyPort.Text.Trim(), 0);
                objCfg.ProxyUser = txtProxyUserName.Text.Trim();
                objCfg.ProxyPass = txtProxyPassWord.Text.Trim();
            }
            if (this.chkHttp.IsChecked == true)
            {
                objCfg.StartHttp = 0;
                objCfg.HttpAddress = txtHttpIP.Text.Trim();
                objCfg.HttpPort = Galrarix.MdConvert.ToInt32(txtHttpPort.Text.Trim(), 0);
                objCfg.HttpUser = txtHttpUserName.Text.Trim();
                objCfg.HttpPass = txtHttpPassWord.Text.Trim();
            }
            try
            {
                if (SystemConfig.SaveProxy(objCfg))
                {
                    // Reloading AppConfig from the saved configuration gives the rest of the
                    // program the new proxy values; the window closes only after a successful
                    // save.
                    AppConfig.InitAppConfig(SystemConfig.GetConfigInfo());
                    Galrarix.MessageBoxEx.Show("保存设置成功！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Close();
                }
                else
                {
                    Galrarix.MessageBoxEx.Show("保存设置失败!", null, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from saving or reloading is shown, and the window stays open with
                // the user's edits.
                Galrarix.MessageBoxEx.Show(ex.Message.ToString(), null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }   

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Keeps the section's enabled state in step with the box; a null IsChecked also disables
        /// the section.
        /// </summary>
        private void chkProxy_Click(object sender, RoutedEventArgs e)
        {
            if (chkProxy.IsChecked == true)
            {
                borderProxy.IsEnabled = true;
            }
            else
            {
                borderProxy.IsEnabled = false;
            }
        }

        private void chkHttp_Click(object sender, RoutedEventArgs e)
        {
            if (chkHttp.IsChecked == true)
            {
                borderHttp.IsEnabled = true;
            }
            else
            {
                borderHttp.IsEnabled = false;
            }
        }

        private void btnProxyTest_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateProxy())
                return;

           // The port text goes through the same conversion with a 0 fallback, and validation has
           // already ruled out a result of 0.
           if( CheckProxy(txtProxyIP.Text.Trim(),Galrarix.MdConvert.ToInt32(txtProxyPort.Text.Trim(),0),txtProxyUserName.Text.Trim(),txtProxyPassWord.Text.Trim()))
           {
               Galrarix.MessageBoxEx.Show("通讯代理测试通过!", "代理测试", MessageBoxButton.OK, MessageBoxImage.Asterisk);
           }
           else
           {
               Galrarix.MessageBoxEx.Show("通讯代理测试失败！", "代理测试", MessageBoxButton.OK, MessageBoxImage.Error);
           }
        }

        private void btnHttpTest_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true without any checks when the box is unticked. Otherwise it requires a
        /// non-blank address and a port that converts to a non-zero number, and shows a warning at
        /// the first failure. For example, "0" converts to 0 and is rejected, as is any text for
        /// which the conversion falls back to 0.
        /// </summary>
        bool ValidateProxy()
        {
            // Only an explicit false skips the checks; an indeterminate (null) box is validated
            // the same way as a ticked one.
            if (this.chkProxy.IsChecked == false)
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtProxyIP.Text.Trim()))
            {
                Galrarix.MessageBoxEx.Show("请输入通讯代理IP", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrEmpty(txtProxyPort.Text.Trim()))
            {
                Galrarix.MessageBoxEx.Show("请输入通讯代理端口 ", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (Galrarix.MdConvert.ToInt32(txtProxyPort.Text.Trim(), 0) == 0)
            {
                Galrarix.MessageBoxEx.Show("请输入正确的通讯代理端口", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies the same rules as ValidateProxy to the HTTP fields.
        /// </summary>
        bool ValidateHttp()
        {
            if (this.chkHttp.IsChecked == false)
            {
                return true;
            }
            if (string.IsNullOrEmpty(txtHttpIP.Text.Trim()))
            {
                MessageBoxEx.Show("请输入Http代理IP");
                return false;
            }
            if (string.IsNullOrEmpty(txtHttpPort.Text.Trim()))
            {
                Galrarix.MessageBoxEx.Show("请输入Http代理端口", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (Galrarix.MdConvert.ToInt32(txtHttpPort.Text.Trim(), 0) == 0)
            {
                Galrarix.MessageBoxEx.Show("请输入正确的Http代理端口", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false; 
            }
            return true;
        }
        /// <summary>
        /// Returns true only if a connection can be opened through the SOCKS5 proxy, and the target
        /// of that connection is the proxy's own address and port. Any exception, such as an
        /// unreachable host or refused credentials, makes it return false.
        /// </summary>
        bool CheckProxy(string ProxyAddress, int ProxyPort, string ProxyUser, string ProxyPass)
        {
            try
            {
                System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();

                Starksoft.Aspen.Proxy.IProxyClient proxy = null;

                // Credentials are passed only when both the user name and the password are
                // non-empty; a user name without a password uses the client with no credentials.
                if (string.IsNullOrEmpty(ProxyPass) || string.IsNullOrEmpty(ProxyUser))
                {
                    proxy = new Starksoft.Aspen.Proxy.Socks5ProxyClient(ProxyAddress, ProxyPort);
                }
                else
                {
                    proxy = new Starksoft.Aspen.Proxy.Socks5ProxyClient(ProxyAddress, ProxyPort, ProxyUser, ProxyPass);
                }
                client = proxy.CreateConnection(ProxyAddress, ProxyPort);
                if (client.Connected)
                {
                    // The test connection is closed right away, since it only has to prove that
                    // the route works.
                    client.Close();
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
