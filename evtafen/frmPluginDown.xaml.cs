using System.ComponentModel;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 插件下载列表 (软件中心的“下载列表”)
    /// </summary>
    public partial class frmPluginDown : BaseWindow
    {
        public frmPluginDown()
        {
            InitializeComponent();
        }

        public void AddDownItem(ucPluginDownItem item)
        {
            listDown.Children.Add(item);
        }

        /// <summary>
        /// 软件中心反复显示同一个窗口，关闭只隐藏
        /// </summary>
        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
