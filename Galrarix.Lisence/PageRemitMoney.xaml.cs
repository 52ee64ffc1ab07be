using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Lisence
{
    /// <summary>
    /// Interaction logic for PageRemitMoney.xaml
    /// </summary>
    public partial class PageRemitMoney : UserControl
    {
        /// <summary>
        /// Holds no behaviour beyond loading its XAML.
        /// </summary>
        public PageRemitMoney()
        {
            InitializeComponent();
        }
    }
}
