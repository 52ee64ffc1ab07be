using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Lisence
{
    /// <summary>
    /// Interaction logic for PageWay.xaml
    /// </summary>
    public partial class PageWay : UserControl
    {
        public PageWay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler passes a fixed URL to Process.Start, which opens the default browser; a
        /// launch failure is not caught here.
        /// </summary>
        private void btnLink1_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://shop-one.example";
            System.Diagnostics.Process.Start(url);
            
        }

        private void btnLink2_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://shop-two.example";
            System.Diagnostics.Process.Start(url);
        }

        private void btnLink3_Click(object sender, RoutedEventArgs e)
        {
            // Same address as the first link on PageReg.
            string url = "http://vendor-site.example/?p=101";
            System.Diagnostics.Process.Start(url);
        }


        private void llWeb_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://vendor-site.example/";
            System.Diagnostics.Process.Start(url);
        }
    }
}
