using Galrarix.Wpf.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 最近会话：本机记下的最近联系人（RecentLink，md_linkman），最新的在前；每次显示时重读
    /// </summary>
    internal class ucRecentLinkman : TreeViewEx, IScrollPanelItem
    {
        public void ScrollToView()
        {
            Items.Clear();
            BindSourceByNoGroup(RecentLink.GetList(0), false);
        }

        /// <summary>
        /// 删除会话记录后去掉该联系人
        /// </summary>
        public void DeleteRecentLinkMan(int id)
        {
            foreach (object item in Items)
            {
                TreeViewLeaf leaf = item as TreeViewLeaf;
                if (leaf != null && leaf.ID == id)
                {
                    Items.Remove(leaf);
                    return;
                }
            }
        }
    }
}
