/*
 * Dialog for choosing a target group from a tree when moving members or groups. The MoveType
 * passed in decides which list loads. OrgMember and OrgGroup load CompanyGroup.GetWholeList, and
 * ResComp and ResGroup load MyResource.GetGroupList(false). Each list loads on a background task
 * and is bound to treeData on the UI thread. Selecting a node copies its ID and header into
 * selectid and selectname, which the caller reads after DialogResult true.
 */
using Galrarix.Wpf.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// frmPersonMove.xaml 的交互逻辑
    /// </summary>
    public partial class frmPersonMove : BaseWindow
    {
        public string selectname = "";//选择的分组名
        public int selectid = 0;//选择的分组id
        public int groupId = 0;//需转移的分组id ，当小于0时则为转移的用户id
        private MoveType Mtype;

        /// <summary>
        /// This constructor leaves Mtype at its default and starts no load.
        /// </summary>
        public frmPersonMove()
        {
            InitializeComponent();
        }
        public frmPersonMove(MoveType type,int groupid=0)
        {
            InitializeComponent();
            Mtype = type;
            groupId = groupid;
            // Any other MoveType value starts no load.
            switch (type)
            {
                case MoveType.OrgMember:
                case MoveType.OrgGroup:
                    InitializeMoveMember();
                    break;
                case MoveType.ResComp:
                case MoveType.ResGroup:
                    InitializeMoveComp();
                    break;
            }
        }
        #region 初始化
        private void InitializeMoveMember()
        {
            Task.Factory.StartNew(() =>
            {
                var listgorup = CompanyGroup.GetWholeList();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    treeData.BindSourceByNoFixedParent(listgorup);
                }));
            });
        }
        private void InitializeMoveComp()
        {
            Task.Factory.StartNew(() =>
            {
                var listgorup = MyResource.GetGroupList(false);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    treeData.BindSourceByFixedParent(new int[] { 1, 2, 3 }, listgorup);
                }));
            });
        }
        #endregion
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Zero means nothing has been selected yet, so a node whose ID is 0 cannot be
            // confirmed either.
            if (selectid == 0)
            {
                MessageBoxEx.Show("请选择分组");
                return;
            }
            switch (Mtype)
            {
                case MoveType.OrgGroup:
                case MoveType.ResGroup:
                    // Only group moves block the current group. For example, moving group 5 and
                    // picking 5 is refused, while member moves skip this check.
                    if (selectid == groupId)
                    {
                        MessageBoxEx.Show("禁止选择当前分组");
                        return;
                    }
                    break;
                default:
                    break;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog returns false.
            this.Close();
        }

        private void treeData_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Updated on every selection change, so the caller gets the last node selected before
            // OK.
            var item = this.treeData.SelectedItem as TreeViewGroup;
            this.selectid = item.ID;
            this.selectname = item.Header.ToString();
        }
    }
}
