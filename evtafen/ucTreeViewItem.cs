using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 在线库分类树的节点
    /// </summary>
    public class ucTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IconVisibilityProperty = DependencyProperty.Register("IconVisibility", typeof(Visibility), typeof(ucTreeViewItem), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 节点图标是否显示
        /// </summary>
        public Visibility IconVisibility
        {
            get { return (Visibility)GetValue(IconVisibilityProperty); }
            set { SetValue(IconVisibilityProperty, value); }
        }
    }
}
