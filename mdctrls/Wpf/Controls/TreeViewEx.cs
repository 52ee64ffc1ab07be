using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 节点点击（node 为被点击节点模板中的元素，其 TemplatedParent 为 TreeViewLeaf 或 TreeViewGroup）
    /// </summary>
    public delegate void NodeClickHandler(TreeViewEx sender, DependencyObject node);

    /// <summary>
    /// 分组展开
    /// </summary>
    public delegate void NodeExpandedHandler(TreeViewGroup groupNode);

    /// <summary>
    /// 分组树：由 BaseGroup/BaseLeaf 列表生成 TreeViewGroup/TreeViewLeaf 节点
    /// </summary>
    public class TreeViewEx : TreeView
    {
        static TreeViewEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewEx), new FrameworkPropertyMetadata(typeof(TreeViewEx)));
        }

        /// <summary>
        /// 任一树中双击节点
        /// </summary>
        public static event NodeClickHandler NodeDoubleClick;

        /// <summary>
        /// 任一树中右击节点
        /// </summary>
        public static event NodeClickHandler NodeMouseRightClick;

        /// <summary>
        /// 本树中分组展开
        /// </summary>
        public event NodeExpandedHandler NodeExpanded;

        public TreeViewEx()
        {
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(Item_Expanded));
        }

        private void Item_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewGroup group = e.OriginalSource as TreeViewGroup;
            if (group != null && NodeExpanded != null)
                NodeExpanded(group);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DependencyObject node = GetNode(e.OriginalSource as DependencyObject);
            if (node != null && NodeDoubleClick != null)
                NodeDoubleClick(this, node);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            DependencyObject node = GetNode(e.OriginalSource as DependencyObject);
            if (node != null && NodeMouseRightClick != null)
                NodeMouseRightClick(this, node);
        }

        /// <summary>
        /// 从被点击的元素向上找到节点模板中的元素
        /// </summary>
        private DependencyObject GetNode(DependencyObject source)
        {
            while (source != null && source != this)
            {
                FrameworkElement fe = source as FrameworkElement;
                if (fe != null && (fe.TemplatedParent is TreeViewLeaf || fe.TemplatedParent is TreeViewGroup))
                    return fe;
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }

        #region 绑定

        /// <summary>
        /// ParentID 为 0 的分组为根节点
        /// </summary>
        public void BindSourceByZeroParent(List<BaseGroup> groups, List<BaseLeaf> leaves)
        {
            BindRoots(groups.FindAll(x => x.ParentID == 0), groups, leaves);
        }

        /// <summary>
        /// 父分组不在列表中的分组为根节点
        /// </summary>
        public void BindSourceByNoFixedParent(List<BaseGroup> groups, List<BaseLeaf> leaves = null)
        {
            BindRoots(groups.FindAll(x => !groups.Exists(p => p.ID == x.ParentID)), groups, leaves);
        }

        /// <summary>
        /// 依次以指定 ID 的分组为根节点
        /// </summary>
        public void BindSourceByFixedParent(int[] fixedIds, List<BaseGroup> groups, List<BaseLeaf> leaves = null)
        {
            List<BaseGroup> roots = new List<BaseGroup>();
            foreach (int id in fixedIds)
                roots.Add(groups.Find(x => x.ID == id) ?? new BaseGroup() { ID = id });
            BindRoots(roots, groups, leaves);
        }

        /// <summary>
        /// 以指定 ID 的分组为根节点
        /// </summary>
        public void BindSourceByFixedParent(int fixedId, List<BaseGroup> groups, List<BaseLeaf> leaves)
        {
            BindSourceByFixedParent(new int[] { fixedId }, groups, leaves);
        }

        /// <summary>
        /// 在已有分组节点下加入其下级分组和叶子
        /// </summary>
        public void BindSourceByFixedParent(TreeViewGroup parent, List<BaseGroup> groups, List<BaseLeaf> leaves)
        {
            FillGroup(parent, groups, leaves);
            if (leaves != null)
                UpdateLeafCount();
        }

        /// <summary>
        /// 加入叶子：isInGroup 为 true 时放入 ID 等于其 GroupID 的已有分组（没有则放在根下），否则都放在根下
        /// </summary>
        public void BindSourceByNoGroup(List<BaseLeaf> leaves, bool isInGroup)
        {
            List<TreeViewGroup> groups = new List<TreeViewGroup>();
            if (isInGroup)
                GetAllGroup(Items, groups);
            foreach (BaseLeaf leaf in leaves)
            {
                TreeViewGroup group = groups.Find(x => x.ID == leaf.GroupID);
                if (group != null)
                    group.Items.Add(CreateLeaf(leaf));
                else
                    Items.Add(CreateLeaf(leaf));
            }
            if (isInGroup)
                UpdateLeafCount();
        }

        private void BindRoots(List<BaseGroup> roots, List<BaseGroup> groups, List<BaseLeaf> leaves)
        {
            foreach (BaseGroup root in roots)
            {
                TreeViewGroup node = new TreeViewGroup(this) { ID = root.ID, ParentID = root.ParentID, Text = root.Name };
                FillGroup(node, groups, leaves);
                Items.Add(node);
            }
            if (leaves != null)
                UpdateLeafCount();
        }

        private void FillGroup(TreeViewGroup node, List<BaseGroup> groups, List<BaseLeaf> leaves)
        {
            foreach (BaseGroup group in groups.FindAll(x => x.ParentID == node.ID && x.ID != node.ID))
            {
                TreeViewGroup child = new TreeViewGroup(this) { ID = group.ID, ParentID = group.ParentID, Text = group.Name };
                FillGroup(child, groups, leaves);
                node.Items.Add(child);
            }
            if (leaves != null)
            {
                foreach (BaseLeaf leaf in leaves.FindAll(x => x.GroupID == node.ID))
                    node.Items.Add(CreateLeaf(leaf));
            }
        }

        private TreeViewLeaf CreateLeaf(BaseLeaf leaf)
        {
            return new TreeViewLeaf()
            {
                ID = leaf.ID,
                LeafType = leaf.LeafType,
                DataContext = leaf,
                RightChild = GetRightUIElement(leaf),
                SubViewChild = GetSubViewUIElement(leaf)
            };
        }

        /// <summary>
        /// 叶子右侧的元素，默认没有
        /// </summary>
        protected virtual UIElement GetRightUIElement(BaseLeaf leaf)
        {
            return null;
        }

        /// <summary>
        /// 叶子名称下一行的元素，默认显示 SubViewName
        /// </summary>
        protected virtual UIElement GetSubViewUIElement(BaseLeaf leaf)
        {
            if (string.IsNullOrEmpty(leaf.SubViewName))
                return null;
            return new TextBlock() { Text = leaf.SubViewName, Foreground = Brushes.Gray };
        }

        #endregion

        /// <summary>
        /// 重新统计每个分组下（含下级分组）的叶子数
        /// </summary>
        public void UpdateLeafCount()
        {
            foreach (object item in Items)
                CountLeaf(item);
        }

        private static int CountLeaf(object item)
        {
            if (item is TreeViewLeaf)
                return 1;
            TreeViewItem node = item as TreeViewItem;
            if (node == null)
                return 0;
            int count = 0;
            foreach (object child in node.Items)
                count += CountLeaf(child);
            TreeViewGroup group = node as TreeViewGroup;
            if (group != null)
                group.LeafCount = count;
            return count;
        }

        private static void GetAllGroup(ItemCollection items, List<TreeViewGroup> groups)
        {
            foreach (object item in items)
            {
                TreeViewGroup group = item as TreeViewGroup;
                if (group != null)
                {
                    groups.Add(group);
                    GetAllGroup(group.Items, groups);
                }
            }
        }
    }
}
