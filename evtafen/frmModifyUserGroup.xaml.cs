using System.Windows;
using System.Windows.Controls;
using Galrarix.B.model;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 把好友（ModifyType.Friend，SourceTreeNode 为好友叶子）或好友分组（ModifyType.Group，SourceTreeNode 为分组）
    /// 移到所选的好友分组下：存到服务器，再在原来的树中移动节点
    /// </summary>
    public partial class frmModifyUserGroup : BaseWindow
    {
        public ModifyType ModifyUserGroupType { get; set; }

        public TreeViewItem SourceTreeNode { get; set; }

        public frmModifyUserGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列出好友分组（我的资源中 4 号分组及其下级）
        /// </summary>
        public void BindFriendList()
        {
            treeData.BindSourceByFixedParent(4, MyResource.GetGroupList(false), null);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            TreeViewGroup target = treeData.SelectedItem as TreeViewGroup;
            if (target == null)
            {
                MessageBoxEx.Show("请选择分组");
                return;
            }
            TreeViewGroup oldParent = SourceTreeNode.Parent as TreeViewGroup;
            if (ModifyUserGroupType == ModifyType.Group)
            {
                TreeViewGroup group = (TreeViewGroup)SourceTreeNode;
                if (target.ID == group.ID)
                {
                    MessageBoxEx.Show("禁止选择当前分组");
                    return;
                }
                MyResGroupObj obj = new MyResGroupObj
                {
                    ID = group.ID,
                    Name = group.Text,
                    ParentID = target.ID,
                    CreateUser = UserConfig.LoginUserID.ToString(),
                    CompID = UserConfig.LoginCompanyID
                };
                if (!ResGroup.UpdateGroup(obj))
                {
                    MessageBoxEx.Show("移动分组失败！", "移动分组");
                    return;
                }
                group.ParentID = target.ID;
            }
            else
            {
                UserObj user = SourceTreeNode.DataContext as UserObj;
                if (user == null || !User.ChangeRemarkName(user.ID, user.Memo, target.ID, UserConfig.LoginUserID))
                {
                    MessageBoxEx.Show("移动好友失败！", "移动好友");
                    return;
                }
                user.FriendGroupID = target.ID;
            }
            // 在原来的树中找到目标分组，把节点移过去
            TreeViewEx tree = TreeViewItemEvent.TreeViewEx(SourceTreeNode);
            TreeViewGroup newParent = FindGroup(tree.Items, target.ID);
            if (oldParent != null && newParent != null)
            {
                oldParent.Items.Remove(SourceTreeNode);
                newParent.Items.Add(SourceTreeNode);
            }
            this.DialogResult = true;
        }

        private static TreeViewGroup FindGroup(ItemCollection items, int id)
        {
            foreach (object item in items)
            {
                TreeViewGroup group = item as TreeViewGroup;
                if (group == null)
                    continue;
                if (group.ID == id)
                    return group;
                TreeViewGroup found = FindGroup(group.Items, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
