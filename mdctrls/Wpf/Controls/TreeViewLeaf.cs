using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 叶子节点：DataContext 为 BaseLeaf，模板显示头像（名为 logopath 的 Border）、ViewName、SubViewChild 和 RightChild
    /// </summary>
    public class TreeViewLeaf : TreeViewItem
    {
        static TreeViewLeaf()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewLeaf), new FrameworkPropertyMetadata(typeof(TreeViewLeaf)));
        }

        public int ID { get; set; }

        /// <summary>
        /// 叶子类型（0 人员，1 企业……）
        /// </summary>
        public byte LeafType { get; set; }

        public static readonly DependencyProperty SubViewChildProperty = DependencyProperty.Register("SubViewChild", typeof(object), typeof(TreeViewLeaf), new PropertyMetadata(null));

        /// <summary>
        /// 名称下一行的内容
        /// </summary>
        public object SubViewChild { get { return GetValue(SubViewChildProperty); } set { SetValue(SubViewChildProperty, value); } }

        public static readonly DependencyProperty RightChildProperty = DependencyProperty.Register("RightChild", typeof(object), typeof(TreeViewLeaf), new PropertyMetadata(null));

        /// <summary>
        /// 右侧的内容
        /// </summary>
        public object RightChild { get { return GetValue(RightChildProperty); } set { SetValue(RightChildProperty, value); } }
    }
}
