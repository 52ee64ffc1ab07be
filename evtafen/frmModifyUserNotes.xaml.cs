using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 修改好友的备注名称：存到服务器，再更新树中的好友
    /// </summary>
    public partial class frmModifyUserNotes : BaseWindow
    {
        private TreeViewLeaf leaf;
        private UserObj user;

        public frmModifyUserNotes()
        {
            InitializeComponent();
        }

        public void SourceTreeViewNode(TreeViewLeaf node)
        {
            leaf = node;
            user = node.DataContext as UserObj;
            if (user != null)
            {
                txtNotes.Text = user.Memo;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (user == null)
            {
                return;
            }
            // 好友所在的分组
            TreeViewGroup group = leaf.Parent as TreeViewGroup;
            if (!User.ChangeRemarkName(user.ID, txtNotes.Text.Trim(), group == null ? user.FriendGroupID : group.ID, UserConfig.LoginUserID))
            {
                MessageBoxEx.Show("修改备注名称失败！", "修改备注名称");
                return;
            }
            user.Memo = txtNotes.Text.Trim();
            // 重新绑定，名称按新的备注显示
            leaf.DataContext = null;
            leaf.DataContext = user;
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
