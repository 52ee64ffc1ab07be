using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Lisence
{
    /// <summary>
    /// Interaction logic for PageReg.xaml
    /// </summary>
    public partial class PageReg : UserControl
    {
        public PageReg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a fixed page in the default browser; the same address is used by btnLink3 on
        /// PageWay.
        /// </summary>
        private void btnLink1_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://vendor-site.example/?p=101";
            System.Diagnostics.Process.Start(url);
            
        }

        private void btnLink2_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://vendor-site.example/?page_id=119";
            System.Diagnostics.Process.Start(url);
        }
    }
}
