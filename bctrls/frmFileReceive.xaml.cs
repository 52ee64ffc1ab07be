/*
 * A BaseWindow built from frmFileReceive.xaml whose code-behind provides the Receive, Cancel and
 * Save click handlers that its markup refers to.
 */
using System.Windows;
using System.Windows.Controls;

using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// frmFileReceive.xaml 的交互逻辑
    /// </summary>
    public partial class frmFileReceive : BaseWindow
    {
        public frmFileReceive()
        {
            InitializeComponent();
        }

        private void Receive_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            
        }

    }
}
