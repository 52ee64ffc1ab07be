/*
 * Shows a history window whose three buttons each call container.ScrollInView with a fixed index:
 * 0 for the link-man button, 1 for organization and 2 for recent contacts.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// frmChatHistory.xaml 的交互逻辑
    /// </summary>
    public partial class frmChatHistory : BaseWindow
    {
        public frmChatHistory()
        {
            this.InitializeComponent();

            // Tags the window with its class name as a string.
            this.Tag = "frmChatHistory";
        }

        private void btnLinkMan_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(0);
        }

        private void btnOrganization_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(1);
        }

        private void btnRecentContact_Click(object sender, RoutedEventArgs e)
        {
            container.ScrollInView(2);
        }
    }
}
