using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 由节点查找所属的树和顶层分组
    /// </summary>
    public static class TreeViewItemEvent
    {
        /// <summary>
        /// 节点所属的树
        /// </summary>
        public static TreeViewEx TreeViewEx(TreeViewItem item)
        {
            DependencyObject parent = item;
            while (parent != null && !(parent is TreeViewEx))
                parent = LogicalTreeHelper.GetParent(parent);
            if (parent == null && item is TreeViewGroup)
                return ((TreeViewGroup)item).OwnerTree;
            return parent as TreeViewEx;
        }

        /// <summary>
        /// 节点所在的顶层分组（节点本身为顶层时返回自身）
        /// </summary>
        public static TreeViewGroup TopNode(TreeViewItem item)
        {
            TreeViewItem top = item;
            while (top != null && LogicalTreeHelper.GetParent(top) is TreeViewItem)
                top = (TreeViewItem)LogicalTreeHelper.GetParent(top);
            return top as TreeViewGroup;
        }
    }
}
