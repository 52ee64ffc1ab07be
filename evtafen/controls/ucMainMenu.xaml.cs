using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 主面板底部的主菜单：系统设置；退出程序（MainWindow.doexit，按设置退出或隐藏到托盘）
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

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = Window.GetWindow(this) as MainWindow;
            if (main != null)
                main.doexit();
        }
    }
}
