using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 下载列表中的一项 (frmPluginDown)
    /// </summary>
    public partial class ucPluginDownItem : UserControl
    {
        public ucPluginDownItem()
        {
            InitializeComponent();
        }
    }
}
