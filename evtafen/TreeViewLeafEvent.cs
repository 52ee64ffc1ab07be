/*
 * Builds five shared WPF context menus for tree nodes and subscribes to the static double-click
 * and right-click events of TreeViewEx. On a right-click, the handler picks a menu from the node's
 * kind (company leaf, person leaf or group) and from the type of the tree that holds it. It then
 * resets the menu, hides or disables items by position, sets the node as PlacementTarget and opens
 * the menu at the mouse. Each click handler reads that PlacementTarget back to find its node, then
 * runs a dialog or a server call and updates the tree or raises a change event. The menus are
 * built by position, so their item order is a contract with the right-click handler, and
 * RegisterEvent must run before any menu can open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Galrarix.B;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// All members are static. The menus are built once and reused for every tree, so anything one
    /// right-click hides or disables stays that way until the next right-click resets it.
    /// </summary>
    internal class TreeViewLeafEvent
    {
        /// <summary>
        /// Menu for company leaves (LeafType 1), by position: 0 online sample, 1 consult, 2 learn
        /// about the company, 3 move, 4 separator, 5 delete company, 6 delete browse record, 7
        /// cancel attention.
        /// </summary>
        private static ContextMenu NodeMenu;
        /// <summary>
        /// Menu for person leaves (LeafType 0). The right-click handler resets it before each use,
        /// so items hidden for one tree do not carry over to the next.
        /// </summary>
        private static ContextMenu UserMenu;
        /// <summary>
        /// Menu for groups whose top node has ID 4, by position: 0 add group, 1 rename, 2 move, 3
        /// separator, 4 delete, 5 reorder.
        /// </summary>
        private static ContextMenu FriendGroupMenu;
        /// <summary>
        /// Menu with a single reorder item, for groups with ID 1, 2 or 3 or groups under top nodes
        /// with those IDs.
        /// </summary>
        private static ContextMenu MyMainGroupMenu;
        /// <summary>
        /// Shown for any group whose tree is a ucCompanyGroup2, before any other group menu is
        /// considered.
        /// </summary>
        private static ContextMenu OrgGroupMenu;

        /// <summary>
        /// Each call creates new menus and adds another subscription to the static TreeViewEx
        /// events. A second call would therefore make every double-click and right-click handler
        /// run twice per event.
        /// </summary>
        public static void RegisterEvent()
        {
            #region 创建目录树菜单
            // Items must be added in exactly this order, because TreeViewEx_NodeMouseRightClick
            // hides and disables them by position.
            NodeMenu = new ContextMenu();

            MenuItem OnlineResource = new MenuItem() { Header = "在线样本" };
            OnlineResource.Click += ItemPart_Click;
            NodeMenu.Items.Add(OnlineResource);

            MenuItem CompChat = new MenuItem() { Header = "我要咨询" };
            CompChat.Click +=new RoutedEventHandler(ItemSendMessage_Click);
            NodeMenu.Items.Add(CompChat);

            MenuItem GetKnowInfo = new MenuItem() { Header = "了解企业" };
            GetKnowInfo.Click += ItemSeeComp_Click;
            NodeMenu.Items.Add(GetKnowInfo);

            MenuItem MoveLocation = new MenuItem() { Header = "移动位置" };
            MoveLocation.Click += ItemMove_Click;
            NodeMenu.Items.Add(MoveLocation);

            // The separator sits at position 4. SetMenuVisibilityByIndex also handles separators,
            // so the right-click handler can collapse it together with the items below it.
            NodeMenu.Items.Add(new Separator());

            MenuItem DeleteComp = new MenuItem() { Header = "删除企业" };
            DeleteComp.Click +=new RoutedEventHandler(ItemDelComp_Click);
            NodeMenu.Items.Add(DeleteComp);

            MenuItem DeleteBrow = new MenuItem() { Header = "删除浏览记录" };
            DeleteBrow.Click += ItemDelRecord_Click;
            NodeMenu.Items.Add(DeleteBrow);

            MenuItem DeleteCancelAttention = new MenuItem() { Header = "取消关注" };
            DeleteCancelAttention.Click += ItemDelAttention_Click;
            NodeMenu.Items.Add(DeleteCancelAttention);
            #endregion

            #region 创建好友菜单
            // Friend-node menu by position: 0 send message, 1 rename, 2 move, 3 separator, 4
            // delete friend, 5 delete chat record, 6 edit member (organisation tree only).
            UserMenu = new ContextMenu();

            MenuItem SendInstantMes = new MenuItem() { Header = "发送即时消息" };
            SendInstantMes.Click += ItemUserSendMessage_Click;
            UserMenu.Items.Add(SendInstantMes);

            MenuItem EditRemarkName = new MenuItem() { Header = "修改备注名称" };
            EditRemarkName.Click += ItemUserEditName_Click;
            UserMenu.Items.Add(EditRemarkName);

            MenuItem MoveUserTo = new MenuItem() { Header = "移动好友至" };
            MoveUserTo.Click += ItemUserMove_Click;
            UserMenu.Items.Add(MoveUserTo);

            UserMenu.Items.Add(new Separator());

            MenuItem DeleteUser = new MenuItem() { Header = "删除好友" };
            DeleteUser.Click += ItemUserDele_Click;
            UserMenu.Items.Add(DeleteUser);

            MenuItem DeleteRecord = new MenuItem() { Header = "删除会话记录" };
            DeleteRecord.Click += ItemUserRecordDele_Click;
            UserMenu.Items.Add(DeleteRecord);

            MenuItem EditOrgPerson = new MenuItem() { Header = "修改成员" };
            EditOrgPerson.Click += ItemOrgPersonEdit_Click;
            UserMenu.Items.Add(EditOrgPerson);
            #endregion

            #region 创建好友分组菜单
            FriendGroupMenu = new ContextMenu();

            MenuItem AddFriendGroup = new MenuItem() { Header = "添加好友分组" };
            AddFriendGroup.Click += ItemGroupAdd_Click;
            FriendGroupMenu.Items.Add(AddFriendGroup);

            MenuItem EditFriendGroupName = new MenuItem() { Header = "修改分组名称" };
            EditFriendGroupName.Click += ItemGroupEdit_Click;
            FriendGroupMenu.Items.Add(EditFriendGroupName);

            MenuItem MoveFriendGroupTo = new MenuItem() { Header = "移动分组至" };
            MoveFriendGroupTo.Click += ItemGroupMove_Click;
            FriendGroupMenu.Items.Add(MoveFriendGroupTo);

            FriendGroupMenu.Items.Add(new Separator());

            MenuItem DeleteFriendGroup = new MenuItem() { Header = "好友分组删除" };
            DeleteFriendGroup.Click += ItemGroupDel_Click;
            FriendGroupMenu.Items.Add(DeleteFriendGroup);

            MenuItem ReOrder = new MenuItem() { Header = "重新排序" };
            ReOrder.Click += ItemOrderMenu_Click;
            FriendGroupMenu.Items.Add(ReOrder);
            #endregion

            #region 创建目录主菜单

            // This menu shares ItemOrderMenu_Click with the reorder item of FriendGroupMenu, so
            // both reorder the right-clicked group.
            MyMainGroupMenu = new ContextMenu();

            MenuItem Main_ReOrder = new MenuItem() { Header = "重新排序" };
            Main_ReOrder.Click += ItemOrderMenu_Click;
            MyMainGroupMenu.Items.Add(Main_ReOrder);

            #endregion

            #region 创建组织架构菜单
            // Department menu of the organisation tree: 0 add a member.
            OrgGroupMenu = new ContextMenu();

            MenuItem AddOrgPerson = new MenuItem() { Header = "添加成员" };
            AddOrgPerson.Click += ItemOrgPersonAdd_Click;
            OrgGroupMenu.Items.Add(AddOrgPerson);
            #endregion

            // These subscriptions are the only way the menus get opened, and the double-click
            // handler is the only non-menu entry point in this class.
            TreeViewEx.NodeDoubleClick += new NodeClickHandler(TreeViewEx_NodeDoubleClick);
            TreeViewEx.NodeMouseRightClick += new NodeClickHandler(TreeViewEx_NodeMouseRightClick);
        }

        /// <summary>
        /// Opens frmGroupOrder as a modal dialog for the clicked group. The dialog gets the group,
        /// its tree and the owning window, and its data is loaded from the group ID before it is
        /// shown.
        /// </summary>
        private static void ItemOrderMenu_Click(object sender, RoutedEventArgs e)
        {
            // The right-click handler sets PlacementTarget to the clicked node before opening the
            // menu, so this chain recovers that node. The as-casts yield null when the target is
            // not a TreeViewGroup, and the method then does nothing.
            TreeViewGroup Group = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
            if (Group == null){
                return ;
            }
            var CompanyOrder = new frmGroupOrder
	        {
		        ParentItem = Group, 
                CurrentTree= TreeViewItemEvent.TreeViewEx(Group ),
                Owner = Window.GetWindow(Group) 
	        };
            // LoadData must run before ShowDialog, because ShowDialog blocks until the dialog
            // closes.
            CompanyOrder.LoadData(Group.ID);
            CompanyOrder.ShowDialog();
        }

        /// <summary>
        /// After the user confirms, the company is deleted on the server using its ID, creator and
        /// group. The node is not removed here: on success ESetChangeResComp is raised with Delete,
        /// and the tree is updated by whoever listens to that event. Exceptions are caught and
        /// ignored, so a failure inside the try shows nothing.
        /// </summary>
        private static void ItemDelComp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget  as TreeViewLeaf;
                if (MessageBoxEx.Show(Window.GetWindow(treeViewItem), "您确定要删除当前的资源企业?", "删除资源企业", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    CompanyObj leafObj = (treeViewItem as TreeViewLeaf).DataContext as CompanyObj;
                    if (leafObj == null)
                    {
                        return;
                    }
                    string errStr = "";
                    // errStr is passed by ref and is shown in both branches, as the success note
                    // or as the error text.
                    if (MyResource.DeleteResComp(leafObj.ID, leafObj.CreateUser, leafObj.GroupID, ref errStr))
                    {
                        CommonDeleteEvent.ESetChangeResComp(leafObj, global::ActionType.Delete);
                        MessageBoxEx.Show(errStr, "删除资源企业", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBoxEx.Show(errStr, "删除资源企业", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the browse record by leaf ID, and only on success removes
        /// the node from the Items of the tree found by TreeViewItemEvent.TreeViewEx. A failed
        /// delete shows a fixed message, and exceptions are swallowed.
        /// </summary>
        private static void ItemDelRecord_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (treeViewItem != null)
                {
                    if (MessageBoxEx.Show(Window.GetWindow(treeViewItem), "您确定要删除当前的企业浏览记录?", "删除企业浏览记录", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if (Company.DeleteRecordComp(treeViewItem.ID))
                        {
                            TreeViewItemEvent.TreeViewEx(treeViewItem).Items.Remove(treeViewItem);
                        }
                        else
                        {
                            MessageBoxEx.Show("删除记录失败！");
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Lets the user pick a target folder in frmPersonMove (ResComp mode), then moves the
        /// company on the server from its current GroupID to the chosen folder. Unlike most
        /// handlers here, this one has no try/catch.
        /// </summary>
        private static void ItemMove_Click(object sender, RoutedEventArgs e)
        {
            CompanyObj compObj = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf).DataContext as CompanyObj;
            compObj.IsIntilizeDefaultLogo = false;//放置出现默认头像
            if (null == compObj)
            {
                return;
            }

            frmPersonMove view = new frmPersonMove(MoveType.ResComp, 0);

            view.Title = "移动资源企业";
            // Only an explicit true result continues; a cancelled dialog or a null result leaves
            // everything unchanged.
            bool? b = view.ShowDialog();
            if (b == true)
            {
                int FolderId = view.selectid;
                string error = "";
                // The server call needs the old GroupID as its source, so compObj.GroupID is
                // overwritten only after the call succeeds.
                if (MyResource.ChangeResComp(compObj.GroupID, FolderId, UserConfig.LoginUserID, compObj.ID, ref error))
                {
                    // The new GroupID is set before the Move event is raised, so listeners see the
                    // company's new folder.
                    compObj.GroupID = FolderId;
                    CommonDeleteEvent.ESetChangeResComp(compObj, global::ActionType.Move);
                    MessageBoxEx.Show(error, "移动资源", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBoxEx.Show(error, "移动资源", MessageBoxButton.OK, MessageBoxImage.Error); 
                }
            }
        }





        /// <summary>
        /// Opens the company's page in the browser. The host's first label is the company's Domain
        /// when it is non-empty, otherwise its MelvariaNumber, followed by a fixed suffix. Any
        /// exception, including a missing DataContext, is swallowed.
        /// </summary>
        private static void ItemSeeComp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CompanyObj company = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf).DataContext as CompanyObj;
                if (company == null)
                {
                    return;
                }

                if (!String.IsNullOrEmpty(company.Domain))
                {
                    AppUtility.OpenUrl("http://" + company.Domain + ".catalog-site.example");
                }
                else
                {
                    AppUtility.OpenUrl("http://" + company.MelvariaNumber + ".catalog-site.example");
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Starts a chat with the node. For a company leaf (LeafType 1) the ID goes in the second
        /// argument, otherwise in the first: a company leaf with ID 42 gives StartChat(0, 42), and
        /// a person leaf with ID 42 gives StartChat(42, 0).
        /// </summary>
        private static void ItemSendMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (treeViewItem.LeafType == 1)
                {                    
                    ChatUtility.StartChat(0, treeViewItem.ID);
                }
                else
                {
                    ChatUtility.StartChat(treeViewItem.ID, 0);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Shows the company's large card, keyed by "shop" followed by the leaf ID, so ID 42 gives
        /// "shop42".
        /// </summary>
        private static void ItemPart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                Card.ShowCompanyBigCard("shop" + treeViewItem.ID);
            }
            catch (Exception)
            {
                

            }
        }
        /// <summary>
        /// Cancels the collection using the CollectID of the bound CompanyObj, not the leaf ID, and
        /// removes the node from its tree on success. Both a failed call and an exception, such as
        /// a null DataContext, show the same failure message.
        /// </summary>
        private static void ItemDelAttention_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeNode = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (Company.CancleCollect((treeNode.DataContext as CompanyObj).CollectID))
                {
                    TreeViewItemEvent.TreeViewEx(treeNode).Items.Remove(treeNode);
                }
                else
                {
                    MessageBoxEx.Show("取消收藏失败!", "取消收藏");
                }
            }
            catch (Exception)
            {
                MessageBoxEx.Show("取消收藏失败!", "取消收藏");
            }
        }

        /// <summary>
        /// Same chat routing as ItemSendMessage_Click. The difference is that nothing happens when
        /// the leaf's ID equals the logged-in user's ID, so users cannot open a chat with
        /// themselves.
        /// </summary>
        private static void ItemUserSendMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (UserConfig.LoginUserID == treeViewItem.ID)
                {
                    return;
                }

                if (treeViewItem.LeafType == 1)
                {
                    ChatUtility.StartChat(0, treeViewItem.ID);
                }
                else
                {
                    ChatUtility.StartChat(treeViewItem.ID, 0);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves a friend through the same dialog used for groups, in Friend mode. Leaf counts are
        /// refreshed only when the dialog confirms.
        /// </summary>
        private static void ItemUserMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (null == treeViewItem)
                {
                    return;
                }
                // The tree is looked up before the dialog opens. Its leaf counts are refreshed
                // only on confirmation, and only when a tree was found.
                TreeViewEx treeView = TreeViewItemEvent.TreeViewEx(treeViewItem);
                frmModifyUserGroup win = new frmModifyUserGroup();
                win.Owner = Window.GetWindow(treeViewItem);
                win.ModifyUserGroupType = ModifyType.Friend;
                win.SourceTreeNode = treeViewItem;
                // BindFriendList is called after the mode and source node are set, and before
                // ShowDialog blocks.
                win.BindFriendList();
                bool? r = win.ShowDialog();
                if (r == true && treeView != null)
                {
                    treeView.UpdateLeafCount();
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the user in a
                // message box.
                new frmMessageBox(ex.ToString(), "提示", "", MessageBoxInfoIcon.Info, MessageBoxButton.OK).ShowDialog();
            }

        }

        /// <summary>
        /// Removes a friend in three steps, in this order: server delete, background refresh of the
        /// friend list, then local removal and recount. Only a leaf whose direct Parent is a
        /// TreeViewGroup qualifies, because that group's ID is sent to the server.
        /// </summary>
        private static void ItemUserDele_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (null == treeViewItem)
                {
                    return;
                }
                TreeViewGroup treeGroup = (treeViewItem as TreeViewLeaf).Parent as TreeViewGroup;
                if (null == treeGroup)
                {
                    return;
                }
                if (MessageBoxEx.Show("确定要删除好友吗?", "删除好友", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    TreeViewEx tab = TreeViewItemEvent.TreeViewEx(treeViewItem);
                    TreeViewGroup tvGroup = (treeViewItem as TreeViewLeaf).Parent as TreeViewGroup;
                    //删除好友
                    string err = "";
                    // When the server rejects the delete, the method stops here, and the tree and
                    // cached list stay unchanged.
                    if (!ResGroup.DeleteResUser(treeViewItem.ID, treeGroup.ID, UserConfig.LoginUserID, ref err))
                    {
                        MessageBoxEx.Show(err);
                        return;
                    }

                    // The friend list reload runs on a thread-pool task and is not awaited, so the
                    // tree update below does not wait for it.
                    System.Threading.Tasks.Task.Factory.StartNew(() => { MyResource.GetFriendList(true); });
                    // isgroup false selects the leaf search in ReMoveItem, which also raises
                    // ESetChangeResFriend for the removed friend.
                    ReMoveItem(tvGroup, treeViewItem.ID, false, LeafType.Friend);
                    TreeViewEx treeView = tab;
                    if (treeView != null)
                    {
                        treeView.UpdateLeafCount();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the stored recent-contact rows whose FriendID equals the leaf ID. The node is
        /// removed on screen only when its tree is the recent-contacts control; in any other tree
        /// the data is deleted but the tree is left as it is.
        /// </summary>
        private static void ItemUserRecordDele_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (null == treeViewItem)
                {
                    return;
                }
                if (MessageBoxEx.Show("确定要删除会话记录吗?", "删除会话记录", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    RecentLink.Delete(new List<Galrarix.Data.SearchParameter> { new Galrarix.Data.SearchParameter("FriendID", treeViewItem.ID) });
                    if (TreeViewItemEvent.TreeViewEx(treeViewItem) is controls.ucRecentLinkman)
                    {
                        (TreeViewItemEvent.TreeViewEx(treeViewItem) as controls.ucRecentLinkman).DeleteRecentLinkMan(treeViewItem.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the rename dialog on the node. The result is ignored here, so updating the node's
        /// text is up to frmModifyUserNotes.
        /// </summary>
        private static void ItemUserEditName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewLeaf treeViewItem = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
                if (null == treeViewItem)
                {
                    return;
                }
                frmModifyUserNotes win = new frmModifyUserNotes();
                win.Owner = Window.GetWindow(treeViewItem);
                win.SourceTreeViewNode(treeViewItem);
                win.ShowDialog();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Same dialog as ItemUserMove_Click, but in Group mode with the group as the source node.
        /// Leaf counts are refreshed only when the move is confirmed.
        /// </summary>
        private static void ItemGroupMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewGroup group = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
                if (null == group)
                {
                    return;
                }
                TreeViewEx treeView = TreeViewItemEvent.TreeViewEx(group);
                frmModifyUserGroup win = new frmModifyUserGroup();
                win.Owner = Window.GetWindow(group);
                win.ModifyUserGroupType = ModifyType.Group;
                win.SourceTreeNode = group;
                win.BindFriendList();
                bool? r = win.ShowDialog();
                if (r == true && treeView != null)
                {
                    treeView.UpdateLeafCount();
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.ToString());
            }

        }
        /// <summary>
        /// Deletes the group on the server and, on success, starts a background reload of the group
        /// list. It then removes the group from its parent and recounts leaves. This handler has no
        /// try/catch.
        /// </summary>
        private static void ItemGroupDel_Click(object sender, RoutedEventArgs e)
        {
            TreeViewGroup group = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
            if (null == group)
            {
                return;
            }
            if (MessageBoxEx.Show("确定要删除分组吗?", "删除分组", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                string err;
                //删除分组
                if (!MyResource.DeleteResGroup(group.ID, out err))
                {
                    MessageBoxEx.Show(err);
                    return;
                }
                // The reload runs on a new thread that is not joined, so the local removal below
                // does not wait for it.
                new System.Threading.Thread(() => { MyResource.GetGroupList(true); }).Start();
                // Only a group nested in another TreeViewGroup is removed from view. For any other
                // parent, the method returns after the server delete and the reload, without
                // touching the tree.
                TreeViewGroup treeGroup = (group as TreeViewGroup).Parent as TreeViewGroup;
                if (null == treeGroup)
                {
                    return;
                }
                treeGroup.Items.Remove(group);
                TreeViewEx treeView = TreeViewItemEvent.TreeViewEx(treeGroup as TreeViewItem);
                if (null == treeView)
                {
                    return;
                }
                treeView.UpdateLeafCount();
            }
        }
        /// <summary>
        /// Opens frmFriendGroup in Modify mode on the clicked group. On confirmation it reloads the
        /// group list in the background, copies the dialog's new name into the node's Text and
        /// recounts leaves.
        /// </summary>
        private static void ItemGroupEdit_Click(object sender, RoutedEventArgs e)
        {
            TreeViewGroup group = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
            if (null == group)
            {
                return;
            }
            var editWin = new frmFriendGroup();
            editWin.Owner = Window.GetWindow(group);
            editWin.SetCaption("修改好友分组");
            editWin.GroupOperationType = OperationType.Modify;
            editWin.SetGroupObj(group);
            bool? b = editWin.ShowDialog();
            if (b == true)
            {
                new System.Threading.Thread(() => { MyResource.GetGroupList(true); }).Start();
                // The dialog exposes the saved group through CurrentGroupObj, so the node is
                // updated from it rather than read back from the server.
                group.Text = editWin.CurrentGroupObj.Name;
                TreeViewItemEvent.TreeViewEx(group).UpdateLeafCount();
            }
        }
        /// <summary>
        /// Opens frmFriendGroup with the clicked group as the parent. On confirmation, a new
        /// TreeViewGroup bound to the same tree is built from the dialog's CurrentGroupObj and
        /// added as a child of the clicked group.
        /// </summary>
        private static void ItemGroupAdd_Click(object sender, RoutedEventArgs e)
        {

            TreeViewGroup parentGroup = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
            if (null == parentGroup)
            {
                return;
            }

            var createWin = new frmFriendGroup();
            createWin.Owner = Window.GetWindow(parentGroup);
            createWin.SetCaption("添加好友分组");
            createWin.CurrentTreeViewGroup = parentGroup;
            bool? b = createWin.ShowDialog();
            if (b == true)
            {
                new System.Threading.Thread(() => { MyResource.GetGroupList(true); }).Start();
                B.model.MyResGroupObj groupObj = createWin.CurrentGroupObj;
                // The new node copies ID and ParentID as well as the name, so later handlers that
                // work by group ID (delete, move, reorder) also work on it.
                TreeViewGroup viewGroup = new TreeViewGroup(TreeViewItemEvent.TreeViewEx(parentGroup));
                viewGroup.Text = groupObj.Name;
                viewGroup.ID = groupObj.ID;
                viewGroup.ParentID = groupObj.ParentID;
                parentGroup.Items.Add(viewGroup);
            }
            // This recount sits outside the confirmation check, so it also runs when the dialog is
            // cancelled.
            TreeViewEx treeView = TreeViewItemEvent.TreeViewEx(parentGroup);
            if (treeView != null)
            {
                treeView.UpdateLeafCount();
            }
        }

        /// <summary>
        /// Adds a member to the department (frmAddOrgPerson raises ESetChangeCompMember, which ucCompanyGroup2
        /// applies). Both organisation entries open it modally, as its cancel sets DialogResult.
        /// </summary>
        private static void ItemOrgPersonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The department's ID and display text are both passed to the dialog.
            TreeViewGroup group = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewGroup;
            if (null == group)
            {
                return;
            }
            new frmAddOrgPerson(group.ID, group.Text) { Owner = Window.GetWindow(group) }.ShowDialog();
        }

        /// <summary>
        /// Opens frmAddOrgPerson through its single-argument constructor with the leaf ID, as the
        /// edit entry of the organisation tree (UserMenu position 6, which is shown only there).
        /// </summary>
        private static void ItemOrgPersonEdit_Click(object sender, RoutedEventArgs e)
        {
            TreeViewLeaf leaf = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as TreeViewLeaf;
            if (null == leaf)
            {
                return;
            }
            new frmAddOrgPerson(leaf.ID) { Owner = Window.GetWindow(leaf) }.ShowDialog();
        }

        /// <summary>
        /// node is the visual element that was hit, and its TemplatedParent is the TreeViewLeaf or
        /// TreeViewGroup whose template contains it. Because leaf and parentGroup come from that
        /// same object, at most one of the leaf and group branches below applies. In every branch a
        /// menu opens only for the tree types named here; on other trees nothing appears.
        /// </summary>
        private static void TreeViewEx_NodeMouseRightClick(TreeViewEx sender, DependencyObject node)
        {
            FrameworkElement fNode = node as FrameworkElement;
            TreeViewLeaf leaf = fNode.TemplatedParent as TreeViewLeaf;
            TreeViewGroup parentGroup;
            if (null != leaf && leaf.LeafType == 1)
            {
                bool isOtherTab = true;
                // The menu is shared, so all items and separators are made enabled and visible
                // again before this tree's rules hide or disable some of them.
                SetMenuEabledAll(NodeMenu);
                // In ucMyResource, positions 6 and 7 are hidden, leaving the sample, consult,
                // learn, move and delete items.
                if (TreeViewItemEvent.TreeViewEx(leaf) is controls.ucMyResource)
                {
                    SetMenuVisibilityByIndex(NodeMenu, 6, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 7, Visibility.Collapsed);

                    //企业管理员不能移动删除 不是自己创建的
                    isOtherTab = false;
                    // Under these three conditions (user type 2, a company with ResType 1, and no
                    // "Q92" authority), move (3) and delete company (5) stay visible but are
                    // disabled.
                    if (UserConfig.UserType == 2 && (leaf.DataContext as CompanyObj).ResType == 1 && (!User.IsHasAuthority("Q92")))
                    {
                        SetMenuEnabledByIndex(NodeMenu, 3, false);
                        SetMenuEnabledByIndex(NodeMenu, 5, false);
                    }
                }
                // In ucRecentViewComp, move, delete company and cancel attention are hidden. The
                // separator stays, followed by delete browse record (6).
                if (TreeViewItemEvent.TreeViewEx(leaf) is controls.ucRecentViewComp)
                {
                    isOtherTab = false;
                    SetMenuVisibilityByIndex(NodeMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 5, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 7, Visibility.Collapsed);
                }
                // In ucDownComp, everything from position 3 on is hidden, separator included,
                // leaving only positions 0 to 2.
                if (TreeViewItemEvent.TreeViewEx(leaf) is controls.ucDownComp)
                {
                    isOtherTab = false;
                    SetMenuVisibilityByIndex(NodeMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 4, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 5, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 6, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 7, Visibility.Collapsed);
                }
                // In ucAttentionComp, positions 3 to 6 are hidden, leaving the first three items
                // and cancel attention (7) with no separator before it.
                if (TreeViewItemEvent.TreeViewEx(leaf) is controls.ucAttentionComp)
                {
                    isOtherTab = false;
                    SetMenuVisibilityByIndex(NodeMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 4, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 5, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(NodeMenu, 6, Visibility.Collapsed);                    
                }

                // isOtherTab is still true only when the tree matched none of the four types, and
                // then no menu is shown.
                if (!isOtherTab)
                {
                    NodeMenu.PlacementTarget = leaf;
                    NodeMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    NodeMenu.IsOpen = true;
                }
            }

            if (null != leaf && leaf.LeafType == 0)
            {
                bool isOtherTab = true;
                SetMenuEabledAll(UserMenu);
                SetMenuVisibilityAll(UserMenu);
                // The tree type is checked once per type here. The flags feed both the per-tree
                // rules and the edit-member visibility.
                bool isRecomTree = TreeViewItemEvent.TreeViewEx(leaf) is controls.ucLan;
                bool isRecentTree = TreeViewItemEvent.TreeViewEx(leaf) is controls.ucRecentLinkman;
                bool isB2BFriendTree = TreeViewItemEvent.TreeViewEx(leaf) is controls.ucCompanyGroup2;
                bool isMyResource = TreeViewItemEvent.TreeViewEx(leaf) is controls.ucMyResource;
                // Edit member (6) is set explicitly here on every open, because the resets above
                // make it visible for every tree.
                SetMenuVisibilityByIndex(UserMenu, 6, isB2BFriendTree ? Visibility.Visible : Visibility.Collapsed);
                if (isRecomTree)
                {
                    isOtherTab = false;
                    // The recommendation, recent-contact and B2B trees all keep only send message.
                    // The recent-contact tree also keeps delete chat record (5), the B2B (organisation) tree
                    // edit member (6).
                    SetMenuVisibilityByIndex(UserMenu, 1, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 2, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 4, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 5, Visibility.Collapsed);
                }
                // In the recent-contacts tree, send message (0) and delete chat record (5) remain.
                if (isRecentTree)
                {
                    isOtherTab = false;
                    SetMenuVisibilityByIndex(UserMenu, 1, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 2, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 4, Visibility.Collapsed);
                }
                if (isB2BFriendTree)
                {
                    isOtherTab = false;
                    SetMenuVisibilityByIndex(UserMenu, 1, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 2, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 4, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 5, Visibility.Collapsed);
                }
                // A top node with ID 5 hides positions 1 to 5 on any tree. This rule does not
                // clear isOtherTab, so it alone does not open the menu.
                if ((TreeViewItemEvent.TopNode(leaf) != null) && TreeViewItemEvent.TopNode(leaf).ID == 5)
                {
                    SetMenuVisibilityByIndex(UserMenu, 1, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 2, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 3, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 4, Visibility.Collapsed);
                    SetMenuVisibilityByIndex(UserMenu, 5, Visibility.Collapsed);
                }
                // A top node with ID 4 hides delete chat record (5). For example, a friend in
                // ucMyResource under top node 4 gets positions 0 to 4: send, rename, move,
                // separator and delete friend.
                if ((TreeViewItemEvent.TopNode(leaf) != null) && TreeViewItemEvent.TopNode(leaf).ID == 4)
                {
                    SetMenuEnabledByIndex(UserMenu, 5, false);
                    SetMenuVisibilityByIndex(UserMenu, 5, Visibility.Collapsed);
                }
                // ucMyResource has no hiding rule of its own, so only the top-node rules above
                // trim its menu.
                if (isMyResource)
                {
                    isOtherTab = false;
                }
                if (!isOtherTab)
                {
                    UserMenu.PlacementTarget = leaf;
                    UserMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    UserMenu.IsOpen = true;
                }

            }

            // Group branch: the organisation tree check comes first and returns, so its
            // departments never get FriendGroupMenu or MyMainGroupMenu.
            parentGroup = (fNode.TemplatedParent as TreeViewGroup);
            // Departments of the organisation tree get the department menu alone.
            if (null != parentGroup && TreeViewItemEvent.TreeViewEx(parentGroup) is controls.ucCompanyGroup2)
            {
                OrgGroupMenu.PlacementTarget = parentGroup;
                OrgGroupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                OrgGroupMenu.IsOpen = true;
                return;
            }
            // TopNode is called without a null check here, while the leaf branch checks it first.
            if (null != parentGroup && TreeViewItemEvent.TopNode(parentGroup).ID == 4)
            {
                SetMenuEabledAll(FriendGroupMenu);
                FriendGroupMenu.PlacementTarget = parentGroup;
                FriendGroupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                FriendGroupMenu.IsOpen = true;
                // The top node itself (ID 4) keeps only add group (0). Rename, move, separator,
                // delete and reorder are disabled, which also greys out reorder for that node.
                if (parentGroup.ID ==4)
                {
                    SetMenuEnabledByIndex(FriendGroupMenu, 1, false);
                    SetMenuEnabledByIndex(FriendGroupMenu, 2, false);
                    SetMenuEnabledByIndex(FriendGroupMenu, 3, false);
                    SetMenuEnabledByIndex(FriendGroupMenu, 4, false);
                    SetMenuEnabledByIndex(FriendGroupMenu, 5, false);
                }
            }

            if (null != parentGroup)
            {
                // The condition matches the nodes with ID 1, 2 or 3 and any group below top nodes
                // with those IDs.
                if (parentGroup.ID == 1 || parentGroup.ID == 2 || parentGroup.ID == 3 || TreeViewItemEvent.TopNode(parentGroup).ID == 1 || TreeViewItemEvent.TopNode(parentGroup).ID == 2 || TreeViewItemEvent.TopNode(parentGroup).ID == 3)
                {
                    // Only user type 2 changes this menu's enabled state. For other user types the
                    // reorder item keeps whatever state it had last, which is enabled from
                    // construction.
                    if (UserConfig.UserType == 2)
                    {
                        if (!User.IsHasAuthority("Q91"))
                        {
                            SetMenuEnabledByIndex(MyMainGroupMenu, 0, false);
                        }
                        else
                        {
                            SetMenuEabledAll(MyMainGroupMenu);
                        }
                    }                    
                    MyMainGroupMenu.PlacementTarget = parentGroup;
                    MyMainGroupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    MyMainGroupMenu.IsOpen = true;
                }
            }
        }
       
        /// <summary>
        /// Works by position in menu.Items and ignores entries that are not a MenuItem, such as
        /// separators. isEnable defaults to false, so a two-argument call disables the item.
        /// </summary>
        private static void SetMenuEnabledByIndex(ContextMenu menu, int menuIndex, bool isEnable = false)
        {
            MenuItem item = menu.Items[menuIndex] as MenuItem;
            if (null != item)
            {
                item.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Resets both IsEnabled and Visibility on every MenuItem, and Visibility on separators,
        /// which have no enabled state to restore.
        /// </summary>
        private static void SetMenuEabledAll(ContextMenu menu)
        {
            foreach (var item in menu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (null != menuItem)
                {
                    menuItem.IsEnabled = true;
                    menuItem.Visibility = Visibility.Visible;
                }
                else
                {
                    if (item is Separator)
                    {
                        (item as Separator).Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SetMenuEnabledByIndex, this also applies to a Separator at the given position,
        /// which is how the right-click handler hides separators by index.
        /// </summary>
        private static void SetMenuVisibilityByIndex(ContextMenu menu, int menuIndex, Visibility visibility)
        {
            MenuItem item = menu.Items[menuIndex] as MenuItem;
            if (null != item)
            {
                item.Visibility = visibility;
            }
            else
            {
                if (menu.Items[menuIndex] is Separator)
                {
                    (menu.Items[menuIndex] as Separator).Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Only MenuItems are made visible; a Separator keeps whatever Visibility it had.
        /// </summary>
        private static void SetMenuVisibilityAll(ContextMenu menu)
        {
            foreach (var item in menu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (null != menuItem)
                {
                    menuItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Double-clicking a leaf starts a chat with the same argument routing as the send-message
        /// items. Non-leaf nodes and the user's own entry are ignored.
        /// </summary>
        private static void TreeViewEx_NodeDoubleClick(TreeViewEx sender, DependencyObject node)
        {
            FrameworkElement elem = node as FrameworkElement;
            if (null == elem)
            {
                return;
            }
            TreeViewLeaf leaf = elem.TemplatedParent as TreeViewLeaf;
            if (null == leaf)
            {
                return;
            }
            if (UserConfig.LoginUserID == leaf.ID)
            {
                return;
            }
            if (leaf.LeafType == 1)
            {
                ChatUtility.StartChat(0, leaf.ID);
            }
            else
            {
                ChatUtility.StartChat(leaf.ID, 0);
            }
        }

        /// <summary>
        /// Searches only the direct children of viewEx and removes the first match, then returns
        /// true at once, so the foreach does not continue over the collection it just changed. A
        /// group search matches TreeViewGroup children by ID. A leaf search needs both ID and
        /// LeafType to match: with a company leaf and a friend leaf both having ID 42, a Friend
        /// search removes only the friend.
        /// </summary>
        private static bool ReMoveItem(TreeViewGroup viewEx, int id, bool isgroup = true, LeafType leafType = LeafType.Friend)
        {
            if (isgroup)
            {
                foreach (var item in viewEx.Items)
                {
                    TreeViewGroup node = item as TreeViewGroup;
                    if (node != null)
                    {
                        if (node.ID == id)
                        {
                            viewEx.Items.Remove(node);
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (var item in viewEx.Items)
                {
                    TreeViewLeaf leaf = item as TreeViewLeaf;
                    if (leaf != null)
                    {
                        if (leaf.ID == id && leaf.LeafType == (int)leafType)
                        {
                            viewEx.Items.Remove(leaf);
                            // After removal, the change event for the leaf's type is raised with
                            // its DataContext, so listeners such as other trees can drop the same
                            // friend or company.
                            if (leaf.LeafType == (int)LeafType.Friend)
                            {
                                CommonDeleteEvent.ESetChangeResFriend(leaf.DataContext, global::ActionType.Delete);
                            }
                            else if (leaf.LeafType == (int)LeafType.ResCompany)
                            {
                                CommonDeleteEvent.ESetChangeResComp(leaf.DataContext, global::ActionType.Delete);
                            }
                            return true;
                        }
                    }
                }
            }
            // Also reached when viewEx has no matching direct child; nothing is removed and no
            // event is raised.
            return false;
        }

    }
}
