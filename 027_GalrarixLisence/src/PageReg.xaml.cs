/*
 * Contact page with two buttons. Each button hands a fixed messaging-protocol URI to the shell
 * through Process.Start, so the contact opens in whatever program is registered for that scheme.
 */
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.Lisence
{
    public partial class PageReg : UserControl
    {
        public PageReg()
        {
            InitializeComponent();
        }

        private void btnLink1_Click(object sender, RoutedEventArgs e)
        {
            string qq = "tencent://message/?uin=10000001&Site=www.vendor.example&Menu=yes";
            System.Diagnostics.Process.Start(qq);
        }

        private void btnLink2_Click(object sender, RoutedEventArgs e)
        {
            string qq = "tencent://message/?uin=10000002&Site=www.vendor.example&Menu=yes";
            System.Diagnostics.Process.Start(qq);
        }
    }
}
