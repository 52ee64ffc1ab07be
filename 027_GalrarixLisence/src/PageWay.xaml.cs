/*
 * Page whose buttons open external targets. One button opens the vendor web site in the default
 * browser. Three other buttons each pass a fixed messaging-protocol URI to Process.Start, which
 * launches whatever program the shell has registered for that scheme.
 */
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.Lisence
{
    public partial class PageWay : UserControl
    {
        public PageWay()
        {
            InitializeComponent();
            
        }

        private void llWeb_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/");
        }

        private void btnLink1_Click(object sender, RoutedEventArgs e)
        {
            string qq = "tencent://message/?uin=10000003&Site=www.vendor.example&Menu=yes";
            System.Diagnostics.Process.Start(qq);
        }

        private void btnLink2_Click(object sender, RoutedEventArgs e)
        {
            string qq = "tencent://message/?uin=10000004&Site=www.vendor.example&Menu=yes";
            System.Diagnostics.Process.Start(qq);
        }

        private void btnLink3_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same contact as PageReg's first link.
            string qq = "tencent://message/?uin=10000001&Site=www.vendor.example&Menu=yes";
            System.Diagnostics.Process.Start(qq);
        }
    }
}
