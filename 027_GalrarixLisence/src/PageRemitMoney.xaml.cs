/*
 * Page with no behaviour beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Lisence
{
    public partial class PageRemitMoney : UserControl
    {
        public PageRemitMoney()
        {
            InitializeComponent();
        }
    }
}
