/*
 * A dialog that shows the child groups of one parent as a list and saves their display order.
 * LoadData fills ucListBox with ucGroupOrderItem controls, links each to its neighbours and turns
 * the move buttons on or off at the ends. On OK, OrderID values are rewritten from the list
 * positions and sent to ResGroup.ChangeResGroupOrder. After that, the children of ParentItem in
 * CurrentTree are rebuilt; both properties must be set before OK.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Galrarix.Wpf.Controls;
using System.Resources;
using Galrarix.B.model;

namespace Galrarix.B
{
    /// <summary>
    /// frmGroupOrder.xaml 的交互逻辑
    /// </summary>
    public partial class frmGroupOrder : Galrarix.Wpf.Controls.BaseWindow
    {
        public frmGroupOrder()
        {
            InitializeComponent();
        }       

        public void LoadData(int parentGroupID)
        {
            // Only groups whose ParentID matches are listed, in ascending OrderID.
            var _allData = from item in MyResource.GetGroupList(false) orderby ((ResourceGroupObj)item).OrderID where item.ParentID == parentGroupID select item;

            ucGroupOrderItem _tmpItem = null;
            // _tmpItem is the previous item, so each new item is linked to it. For groups A, B, C:
            // A's previous button is off, B turns on A's next button and its own previous button,
            // C does the same for B. After the loop, C's next button is turned off.
            foreach (Galrarix.BaseGroup _leaf in _allData)
            {
                ucGroupOrderItem _newItem = new ucGroupOrderItem((ResourceGroupObj)_leaf);
                if (_tmpItem == null)
                {
                    _newItem.SetPrebtnIsEnable(false);
                    _newItem.PreObj = null;
                }
                else
                {
                    _tmpItem.NextObj = _newItem;
                    _newItem.PreObj = _tmpItem;
                    
                    _newItem.SetPrebtnIsEnable(true);
                    _tmpItem.SetNextBtnIsEnable(true);
                }

                _tmpItem = _newItem;
                ucListBox.Items.Add(_newItem);
            }

            // The last item has no next neighbour. With one group, both of its buttons end up
            // disabled; with no groups, nothing is changed.
            if (_tmpItem != null)
            {
                _tmpItem.NextObj = null;
                _tmpItem.SetNextBtnIsEnable(false);
            }
        }        

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {           
        }

        //点击确定
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int _childCount = ucListBox.Items.Count;
            // An empty list closes nothing; the dialog stays open.
            if (_childCount == 0)
            {
                return;
            }

            List<ResourceGroupObj> _newOrder = new List<ResourceGroupObj>();
            // Numbering follows the current order of ucListBox items, starting at 1. For example,
            // the third item gets OrderID 3.
            for (int i = 0; i < _childCount; i++)
            {
                ucGroupOrderItem _tmpItem = ucListBox.Items[i] as ucGroupOrderItem;
                if (_tmpItem != null)
                {
                    _tmpItem.SourceObj.OrderID = i + 1;
                    _newOrder.Add(_tmpItem.SourceObj);
                }
            }

            if (_newOrder.Count > 0)
            {
                string _msg = "";
                // The error text is returned through the ref parameter, and the dialog stays open
                // when the call fails.
                if (!ResGroup.ChangeResGroupOrder(_newOrder, ref _msg))
                {
                    MessageBoxEx.Show(_msg, "提示");
                    return;
                }
            }
            
            //刷新父节点
            BindNode(this.ParentItem);
            this.DialogResult = true;
        }

        //重新绑定树
        private void BindNode(Galrarix.Wpf.Controls.TreeViewGroup PItem)
        {
            // The group list is read again, this time with true instead of false as in LoadData.
            // The company and friend leaf lists are read as well.
            List<Galrarix.BaseGroup> allGroupData = MyResource.GetGroupList(true);
            List<Galrarix.BaseLeaf> allLeafData = MyResource.GetCompanyList(false);
            List<Galrarix.BaseLeaf> allFriendData = MyResource.GetFriendList(false);       
            
            // Children are removed before the rebind. If the top node's ID is not 1 to 4, the
            // parent is left with no children.
            PItem.Items.Clear();
            // A top node ID of 1, 2 or 3 binds company leaves under the groups, and 4 binds friend
            // leaves.
            if (TreeViewItemEvent.TopNode(PItem).ID == 1 || TreeViewItemEvent.TopNode(PItem).ID == 2 || TreeViewItemEvent.TopNode(PItem).ID == 3)
            {             
                CurrentTree.BindSourceByFixedParent(PItem, allGroupData, allLeafData);
            }

            if (TreeViewItemEvent.TopNode(PItem).ID == 4)
            {             
                CurrentTree.BindSourceByFixedParent(PItem, allGroupData, allFriendData);
            }
        }

        /// <summary>
        /// 通过id查找结点
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>有则返回结点 没有则返回null</returns>
        private TreeViewGroup FindItem(int id)
        {
            // Only direct children of ParentItem are searched, and the first match is returned.
            foreach (TreeViewGroup item in ParentItem.Items)
            {
                if (item.ID == id)
                    return item;
            }
            return null;
        }

        //点击取消
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 当前树对象指向
        /// </summary>
        public TreeViewEx CurrentTree { get; set; }

        /// <summary>
        /// 当前父节点
        /// </summary>
        public Galrarix.Wpf.Controls.TreeViewGroup ParentItem { get; set; }
    }
}
