/*
 * Inline waiting indicator. The string constructor shows the message in the text block and also as
 * the grid's tooltip.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// ucWaiting.xaml 的交互逻辑
    /// </summary>
    public partial class ucWaiting : UserControl
    {
        public ucWaiting()
        {
            InitializeComponent();
        }
        public ucWaiting(string waitcontent)
        {
            InitializeComponent();
            txtWait.Text = waitcontent;
            grid1.ToolTip = waitcontent;
        }
    }
}
