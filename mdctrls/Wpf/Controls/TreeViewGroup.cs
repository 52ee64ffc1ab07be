using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 分组节点：标题为 Text，统计过叶子数后为 "Text [LeafCount]"
    /// </summary>
    public class TreeViewGroup : TreeViewItem
    {
        private string text;
        private int leafCount;
        private bool hasCount;

        public TreeViewGroup()
        {
        }

        public TreeViewGroup(TreeViewEx treeView)
        {
            OwnerTree = treeView;
        }

        /// <summary>
        /// 所属的树
        /// </summary>
        public TreeViewEx OwnerTree { get; private set; }

        public int ID { get; set; }

        public int ParentID { get; set; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Header = hasCount ? value + " [" + leafCount + "]" : value;
            }
        }

        public int LeafCount
        {
            get { return leafCount; }
            set
            {
                leafCount = value;
                hasCount = true;
                // 只换掉标题末尾的数目，标题可能已被直接改过
                Header = Regex.Replace(System.Convert.ToString(Header), @" \[\d+\]$", "") + " [" + value + "]";
            }
        }
    }
}
