/*
 * A dialog that creates a new child group or renames an existing one, depending on
 * GroupOperationType. The caller sets the tree node first, through SetGroupObj or
 * CurrentTreeViewGroup. On OK, btnOK_Click validates the name and builds m_GroupObj from the text
 * box and that node. It then sends the object to ResGroup.Add or ResGroup.UpdateGroup.
 * DialogResult becomes true only when that call succeeds, so the window stays open after a
 * failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Galrarix.Wpf.Controls;
using Galrarix.B.model;

namespace Galrarix.B
{
    /// <summary>
    /// frmFriendGroup.xaml 的交互逻辑
    /// </summary>
    public partial class frmFriendGroup : Galrarix.Wpf.Controls.BaseWindow
    {
        //当前窗口分组对象
        Galrarix.Wpf.Controls.TreeViewGroup m_treeViewGroup = null;

        //当前窗口的数据对象
        private Galrarix.B.model.MyResGroupObj m_GroupObj = null;

        /// <summary>
        /// The node and operation type are not set here; they must be assigned before the OK button
        /// is pressed.
        /// </summary>
        public frmFriendGroup()
        {
            InitializeComponent();
        }          

        //设置窗口Title
        public void SetCaption(string strCaption)
        {
            this.Title = strCaption;
        }

        //=================================获取当前窗口属性和设置属性 Begin=========================

        /// <summary>
        /// 获取当前的分组树
        /// </summary>
        public Galrarix.Wpf.Controls.TreeViewGroup CurrentTreeViewGroup
        {
            get
            {
                return m_treeViewGroup;
            }
            set
            {
                m_treeViewGroup = value;
            }
        }

        //获取数据
        public Galrarix.B.model.MyResGroupObj CurrentGroupObj
        {
            get
            {
                return m_GroupObj;
            }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType GroupOperationType { get; set; }

        //设置修改时的组名
        public void SetGroupObj(Galrarix.Wpf.Controls.TreeViewGroup treeViewGroup)
        {
            this.txtGroupName.Text = treeViewGroup.Text.ToString();
            this.m_treeViewGroup = treeViewGroup;            
        }  

        //检查用户输入
        private bool CheckInputData()
        {
            //判断是否输入分组名称
            if (txtGroupName.Text.Trim() == "")
            {
                txtGroupName.Focus();
                MessageBoxEx.Show("请输入分组名称！", "提示");
                return false;
            }

            return true;
        }

        //添加分组
        private bool AddGroup()
        {
            // For an add, m_treeViewGroup is the node under which the new group is created, so its
            // ID becomes ParentID.
            MakeAddResGroupObj();
            if (!ResGroup.Add(m_GroupObj))
            {
                MessageBoxEx.Show("添加好友分组失败", "提示");
                return false;
            }

            return true;
        }

        //组织要添加的资源组对象
        private void MakeAddResGroupObj(bool isEdit = false)
        {
            // The object is created once and reused, so a second OK click after a failure
            // overwrites the same instance.
            if (this.m_GroupObj == null)
            {
                m_GroupObj = new MyResGroupObj();
            }

            this.m_GroupObj.Name = txtGroupName.Text;
            // With no node set, only Name is filled and the parent, type and owner fields keep
            // their defaults.
            if (m_treeViewGroup != null)  //节点分组的父节点
            {
                // In add mode the node is the parent. In edit mode the node is the group itself,
                // so its own ParentID is copied to keep the group under the same parent.
                if (!isEdit)
                {
                    this.m_GroupObj.ParentID = m_treeViewGroup.ID;
                }
                else
                {
                    //编辑我的好友分组，父节点丢失，所以需在此赋一次
                    this.m_GroupObj.ParentID = m_treeViewGroup.ParentID;                   
                }
                this.m_GroupObj.GroupType = 0;
                m_GroupObj.ItemType = 0; //添加资源类型
                // The creator and company come from the logged-in session in UserConfig, not from
                // the node.
                m_GroupObj.CreateUser = UserConfig.LoginUserID.ToString();;
                m_GroupObj.CompID = UserConfig.LoginCompanyID;
            }
        }

        //组织修改的分组对象
        private void MakeUpdateResGroupObj()
        {
            // The update reuses the add path in edit mode and then sets ID to the edited node's
            // ID; this needs m_treeViewGroup to be set.
            MakeAddResGroupObj(true);
            this.m_GroupObj.ID = this.m_treeViewGroup.ID;
        }

        //点击确定按钮
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //判断用户输入
            if (!CheckInputData())
            {
                return;
            }

            //操作类型
            switch (this.GroupOperationType)
            {
                //添加操作处理
                case OperationType.Add:

                    //添加分组
                    if (AddGroup())
                    {
                        this.DialogResult = true;
                    }

                    break;

                //修改操作处理
                default:
                    //修改分组
                    if (this.Update())
                    {
                        this.DialogResult = true;
                    }
                    break;
            }
        }        

        //修改分组
        private bool Update()
        {
            MakeUpdateResGroupObj();
            if (!ResGroup.UpdateGroup(m_GroupObj))
            {
                MessageBoxEx.Show("修改好友分组失败", "提示");
                return false;
            }

            return true;
        }

        //点击取消按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
