using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 主面板底部的主菜单：系统设置；代理设置；修复协议（md: 链接的注册）；检查更新（下载并解压更新包）；
    /// 退出程序（MainWindow.doexit，按设置退出或隐藏到托盘）
    /// </summary>
    public partial class ucMainMenu : UserControl
    {
        public ucMainMenu()
        {
            InitializeComponent();
        }

        private void SysConfig_Click(object sender, RoutedEventArgs e)
        {
            SingleWindowHelper.Show(new frmSysConfig());
        }

        private void ProxyConfig_Click(object sender, RoutedEventArgs e)
        {
            SingleWindowHelper.Show(new frmProxyConfig());
        }

        private void RegisterRepair_Click(object sender, RoutedEventArgs e)
        {
            SingleWindowHelper.Show(new frmRegisterRepair());
        }

        /// <summary>
        /// 模态打开：frmUpdateSoft 完成时设 DialogResult
        /// </summary>
        private void UpdateSoft_Click(object sender, RoutedEventArgs e)
        {
            new frmUpdateSoft { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = Window.GetWindow(this) as MainWindow;
            if (main != null)
                main.doexit();
        }
    }
}
