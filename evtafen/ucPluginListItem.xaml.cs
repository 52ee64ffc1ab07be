using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B
{
    /// <summary>
    /// 软件中心的一行插件：按 BtnViewStyle 显示 安装/更新/启用/停用
    /// </summary>
    public partial class ucPluginListItem : UserControl
    {
        private ItemDataSource data;

        /// <summary>
        /// 所在的软件中心页
        /// </summary>
        public ucSoftPanel PanelParent { get; set; }

        public ucPluginListItem(ItemDataSource data)
        {
            InitializeComponent();
            this.data = data;
            PluginObj plugin = data.Plugin;
            txtName.Text = plugin.Name;
            txtDescription.Text = plugin.Description;
            txtDescription.ToolTip = plugin.Description;
            txtInfo.Text = "版本：" + plugin.Version + "  大小：" + plugin.Size;
            if (plugin.Icon != null)
                imgIcon.Source = ImageSourceHelper.GetImageSourceByBitmap((System.Drawing.Bitmap)plugin.Icon);
            SetBtnStyle(data.PluginBtnStyle);
        }

        private void SetBtnStyle(BtnViewStyle style)
        {
            data.PluginBtnStyle = style;
            btnAction.IsEnabled = true;
            switch (style)
            {
                case BtnViewStyle.Install:
                    btnAction.Content = "安装";
                    break;
                case BtnViewStyle.Update:
                    btnAction.Content = "更新";
                    break;
                case BtnViewStyle.Start:
                    btnAction.Content = "启用";
                    break;
                case BtnViewStyle.Stop:
                    btnAction.Content = "停用";
                    break;
                case BtnViewStyle.SuccessUnstall:
                    btnAction.Content = "已卸载";
                    btnAction.IsEnabled = false;
                    break;
            }
        }

        private void btnAction_Click(object sender, RoutedEventArgs e)
        {
            PluginObj plugin = data.Plugin;
            switch (data.PluginBtnStyle)
            {
                case BtnViewStyle.Install:
                case BtnViewStyle.Update:
                    // 下载并导入，导入后插件进默认分组
                    new frmDownLoadPlugin(plugin.SoftID.ToString()).Show();
                    break;
                case BtnViewStyle.Start:
                    PluginGroupObj group = PluginGroup.IsExistsDefalutGroup();
                    if (group == null)
                    {
                        PluginGroup.SetDefaultGroup(0);
                        group = PluginGroup.IsExistsDefalutGroup();
                    }
                    plugin.PGroupID = group.ID;
                    plugin.SortID = Plugin.GetGroupMaxSortID(group.ID);
                    if (Plugin.StartPlugin(plugin))
                    {
                        CommonDeleteEvent.ESetChangePlugin(plugin, ActionType.Add);
                        SetBtnStyle(BtnViewStyle.Stop);
                    }
                    break;
                case BtnViewStyle.Stop:
                    // 分组面板按 PGroupID 找到图标
                    plugin.PGroupID = Plugin.GetGroupIDByGuid(plugin.GUID);
                    if (Plugin.DeletePluginByGuid(plugin.GUID))
                    {
                        CommonDeleteEvent.ESetChangePlugin(plugin, ActionType.Delete);
                        SetBtnStyle(BtnViewStyle.Start);
                    }
                    break;
            }
        }
    }
}
