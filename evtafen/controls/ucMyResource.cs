/*
 * Shows the logged-in user's resource tree and keeps it in step with later edits. The first time
 * it is scrolled into view, it loads groups, companies, friends and a public list on a background
 * task. It then builds the whole tree in one Dispatcher call. After that, CommonDeleteEvent
 * notifications patch the tree in place, and each also refreshes the cached lists or updates
 * counts. Lookups assume top-level items 0 to 2 are resource sections and item 3 is the friend
 * section. A group's Tag set to true means its leaf logos are already loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using Galrarix.Wpf.Utility;
using System.Collections.Generic;
using Galrarix.Wpf.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// A TreeViewEx that only starts working through ScrollToView, its IScrollPanelItem entry
    /// point; until then no data is loaded and no change events are handled.
    /// </summary>
    internal class ucMyResource : TreeViewEx, IScrollPanelItem
    {
        /// <summary>
        /// Runs setup only when a user is logged in and setup has not happened yet. IsBound is set
        /// before the handlers are added, so a later call cannot subscribe a second time.
        /// </summary>
        public void ScrollToView()
        {
            //第一次打开，加载数据，后再次打开不加载数据
            if (UserConfig.LoginUserID > 0 && !IsBound)
            {
                // mainwin must be captured here, before loading starts, because AsyBindData uses
                // it for the wait dialog.
                mainwin = Window.GetWindow(this) as MainWindow;
                IsBound = true;
                CommonDeleteEvent.SetChangeResGroup += new CommonDeleteEvent.ChangeResGroup(CommonDeleteEvent_SetChangeResGroup);
                CommonDeleteEvent.SetChangeResComp += new CommonDeleteEvent.ChangeResComp(CommonDeleteEvent_SetChangeResComp);
                CommonDeleteEvent.SetChangeResFriend += new CommonDeleteEvent.ChangeResFriend(CommonDeleteEvent_SetChangeResFriend);
                CommonDeleteEvent.SetChangeCurrUser += new CommonDeleteEvent.ChangeCurrUser(CommonDeleteEvent_SetChangeCurrUser);
                // Loading runs off the UI thread; AsyBindData sends every UI change back through
                // the Dispatcher.
                Task.Factory.StartNew(new Action(() =>
                {
                    AsyBindData(false);
                }));
                this.NodeExpanded += new NodeExpandedHandler(UcMyResource_NodeExpanded);
            }
        }

        /// <summary>
        /// When the current user changes, the tree is emptied and rebuilt with isreload true, so
        /// the lists are fetched with the reload flag and the wait text says it is refreshing.
        /// </summary>
        private void CommonDeleteEvent_SetChangeCurrUser()
        {
            Items.Clear();
            Task.Factory.StartNew(new Action(() =>
            {
                AsyBindData(true);
            }));
        }

        /// <summary>
        /// Loads leaf logos the first time a group is expanded. For example, on the first expansion
        /// Tag is null, so the loop runs and then sets Tag to true; a second expansion returns at
        /// once.
        /// </summary>
        private void UcMyResource_NodeExpanded(TreeViewGroup groupNode)
        {
            if (groupNode.Tag != null && MdConvert.ToBoolean(groupNode.Tag, false))
            {
                return;
            }
            ItemCollection coll = groupNode.Items;
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(300);
                try
                {
                    // Each leaf is expanded on the UI thread before its template is searched. A
                    // template without a "logopath" part gives a null border, and that leaf is
                    // skipped.
                    for (int i = 0; i < coll.Count; i++)
                    {
                        if (coll[i] is TreeViewLeaf)
                        {
                            TreeViewLeaf leaf = coll[i] as TreeViewLeaf;
                            Dispatcher.Invoke(new Action(() => 
                            {
                                if (!leaf.IsExpanded)
                                {
                                    leaf.IsExpanded = true;
                                }
                            }));
                            string logopath = "";
                            // LeafType 1 takes the company logo path. Any other type takes the
                            // user logo path, using the user's CompID, or 0 when User.GetInfo
                            // returns null.
                            if (leaf.LeafType == 1)
                                logopath = ImageUtility.GetCompLogoPath(leaf.ID, false);
                            else
                            {
                                var user = User.GetInfo(leaf.ID,DataLevel.Level1,false);
                                if (user != null)
                                    logopath = ImageUtility.GetUserLogoPath(leaf.ID, user.CompID, false);
                                else
                                    logopath = ImageUtility.GetUserLogoPath(leaf.ID, 0, false);
                            }
                            Border border = null;
                            Dispatcher.Invoke(new Action(() =>
                            {
                                var templ = leaf.Template;
                                border = templ.FindName("logopath", leaf) as Border;
                            }));
                            if (border != null)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    border.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                                }));
                            }
                        }
                    }
                    // Tag is set only after every leaf has been handled. An exception jumps past
                    // this, leaving Tag unset, so the next expansion tries again.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        groupNode.Tag = true;
                    }));
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// The friend list is refreshed in the background while the tree is patched directly from
        /// the passed user object.
        /// </summary>
        private void CommonDeleteEvent_SetChangeResFriend(object user, ActionType type)
        {
            Task.Factory.StartNew(new Action(() =>
            {
                MyResource.GetFriendList(true);
            }));
            // Friend groups are gathered from the subtree under top-level item 3 only.
            var groupitems = GetAllFriendGroup();
            UserObj Modeluser = user as UserObj;
            // Only Add changes the friend tree. Every other action type just updates the
            // counts.
            if (type == ActionType.Add)
            {
                // The new leaf goes into the friend group whose ID equals the user's
                // FriendGroupID, as a user leaf (LeafType 0).
                var friendgroup = groupitems.Find(x => x.ID == Modeluser.FriendGroupID);
                var newfriend = new TreeViewLeaf()
                {
                    ID = Modeluser.ID,
                    LeafType = 0,
                    DataContext = Modeluser
                };
                friendgroup.Items.Add(newfriend);
            }
            this.UpdateLeafCount();
        }

        /// <summary>
        /// Group and company lists are reloaded on a background thread, while the tree itself is
        /// updated at once from the passed company.
        /// </summary>
        private void CommonDeleteEvent_SetChangeResComp(object comp, ActionType type)
        {
            new System.Threading.Thread(new System.Threading.ThreadStart(ReloadResComp)) { IsBackground = true }.Start();
            CompanyObj modelcompany = comp as CompanyObj;
            // CurrentSubViewType is set before the leaf is built, so SubViewName is read after the
            // change.
            modelcompany.CurrentSubViewType = 1;
            var groupitems = GetAllResGroup();
            switch (type)
            {
                case ActionType.Add:
                    var insertgroup = groupitems.Find(x => x.ID == modelcompany.GroupID);
                    var newmycompany = new TreeViewLeaf()
                    {
                        ID = modelcompany.ID,
                        LeafType = 1,
                        DataContext = modelcompany
                    };
                    newmycompany.SubViewChild = modelcompany.SubViewName;
                    insertgroup.Items.Add(newmycompany);
                    break;
                case ActionType.Delete:
                    var delgroup = groupitems.Find(x => x.ID == modelcompany.GroupID);
                    // Delete searches only the direct leaves of the company's group; if no leaf
                    // there has the company ID, nothing is removed.
                    var delleaf = GetLeaf(delgroup, modelcompany.ID);
                    if (delleaf != null)
                        delgroup.Items.Remove(delleaf);
                    break;
                case ActionType.Move:
                    // Move finds the leaf in whichever resource group holds it now, because the
                    // company object already carries the target GroupID.
                    GetLeaf(modelcompany.ID, out TreeViewItem sourceparentgroup, out TreeViewLeaf leaf);
                    var targetgroup = groupitems.Find(x => x.ID == modelcompany.GroupID);
                    if (sourceparentgroup != null)
                        sourceparentgroup.Items.Remove(leaf);
                    leaf.DataContext = modelcompany;
                    targetgroup.Items.Add(leaf);
                    break;
            }
            this.UpdateLeafCount();
        }

        private void ReloadResComp()
        {
            // Groups are requested before companies.
            MyResource.GetGroupList(true);
            MyResource.GetCompanyList(true);
        }

        /// <summary>
        /// Patches resource groups (top-level items 0 to 2) from a BaseGroup; every case finds
        /// groups by ID in a flat list of all groups.
        /// </summary>
        private void CommonDeleteEvent_SetChangeResGroup(object group, ActionType type)
        {
            var groupitems = GetAllResGroup();
            BaseGroup resgroup = group as BaseGroup;
            switch (type)
            {
                case ActionType.Add:
                    TreeViewGroup parentgroup = groupitems.Find(x => x.ID == resgroup.ParentID);
                    TreeViewGroup newgroup = new TreeViewGroup(this) { Text = resgroup.Name, ID = resgroup.ID, ParentID = resgroup.ParentID };
                    parentgroup.Items.Add(newgroup);
                    break;
                case ActionType.Delete:
                    TreeViewGroup delparentgroup = groupitems.Find(x => x.ID == resgroup.ParentID);
                    TreeViewGroup delgroup = groupitems.Find(x => x.ID == resgroup.ID);
                    delparentgroup.Items.Remove(delgroup);
                    break;
                case ActionType.Rename:
                    TreeViewGroup rngroup = groupitems.Find(x => x.ID == resgroup.ParentID);
                    TreeViewGroup rengroup = groupitems.Find(x => x.ID == resgroup.ID);
                    rengroup.Text = resgroup.Name;
                    break;
                case ActionType.Move:
                    TreeViewGroup movegroup = groupitems.Find(x => x.ID == resgroup.ID);
                    // The old parent is found through movegroup.ParentID before that value is
                    // overwritten. Setting ParentID first would make the remove go to the target
                    // group instead.
                    TreeViewGroup moveparentgroup = groupitems.Find(x => x.ID == movegroup.ParentID);
                    TreeViewGroup gotogroup = groupitems.Find(x => x.ID == resgroup.ParentID);
                    moveparentgroup.Items.Remove(movegroup);
                    movegroup.ParentID = resgroup.ParentID;
                    gotogroup.Items.Add(movegroup);
                    break;
            }
            this.UpdateLeafCount();
        }

        /// <summary>
        /// Shows a wait dialog, fetches all four lists off the UI thread, then builds the tree in
        /// one Dispatcher call. The finally block closes the dialog even when fetching or binding
        /// throws; exceptions are swallowed.
        /// </summary>
        private void AsyBindData(bool isreload)
        {
            try
            {
                if (isreload)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        mainwin.ShowWait("正在刷新数据...");
                    }));
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        mainwin.ShowWait("正在加载资源...");
                    }));
                }
                var listgroup = MyResource.GetGroupList(isreload);
                var listcomp = MyResource.GetCompanyList(isreload);
                //获取好友列表
                var listfriend = MyResource.GetFriendList(isreload);
                //获取公共资源
                var publicMans = User.GetPublicList(11);
                Dispatcher.Invoke(new Action(() =>
                {
                    // Null company or friend lists become empty lists, so the fixed parents are
                    // still bound. Companies go under parents 1, 2 and 3, and friends under parent
                    // 4.
                    BindSourceByFixedParent(new int[] { 1, 2, 3 }, listgroup, listcomp ?? (listcomp = new List<BaseLeaf>()));
                    UserObj.CurrentGroupType = 0;
                    BindSourceByFixedParent(4, listgroup, listfriend ?? (listfriend = new List<BaseLeaf>()));
                    var lastgroup = Items[Items.Count - 1];
                    // Parent 5 is bound with no leaves. The last top-level item after this call is
                    // taken as its group and filled by hand from the public list.
                    BindSourceByFixedParent(5, listgroup, new List<BaseLeaf>());
                    TreeViewGroup newgroup = Items[Items.Count - 1] as TreeViewGroup;
                    // Tag is set to true so NodeExpanded skips logo loading for this group.
                    // LeafCount is 0 when the public list is null.
                    newgroup.Tag = true;
                    newgroup.LeafCount = publicMans == null ? 0 : publicMans.Count;
                    if (publicMans != null && publicMans.Count > 0)
                    {
                        foreach (BaseLeaf leaf in publicMans)
                        {
                            TreeViewLeaf tleaf = new TreeViewLeaf()
                            {
                                ID = leaf.ID,
                                LeafType = leaf.LeafType,
                                DataContext = leaf,
                                RightChild = GetRightUIElement(leaf),
                                SubViewChild = GetSubViewUIElement(leaf)
                            };
                            newgroup.Items.Add(tleaf);
                        }
                    }
                }));
            }
            catch (Exception)
            {
            }
            finally
            {
                // Checks for null because the dialog may not exist when closing is reached.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (mainwin.wait != null)
                        mainwin.wait.Close();
                }));
            }
        }

        /// <summary>
        /// Relies on the friend section being top-level item 3.
        /// </summary>
        private List<TreeViewGroup> GetAllFriendGroup()
        {
            List<TreeViewGroup> listgroup = new List<TreeViewGroup>();
            GetAllGroup(listgroup, Items[3] as TreeViewItem);
            return listgroup;
        }

        /// <summary>
        /// Collects groups from top-level items 0, 1 and 2, the resource sections.
        /// </summary>
        private List<TreeViewGroup> GetAllResGroup()
        {
            List<TreeViewGroup> listgroup = new List<TreeViewGroup>();
            for (int i = 0; i < 3; i++)
            {
                GetAllGroup(listgroup, Items[i] as TreeViewItem);
            }
            return listgroup;
        }

        /// <summary>
        /// Adds item itself when it is a group, then each child group, then recurses into that
        /// child's children. For example, root R holding group A, which holds group B, yields R, A,
        /// B. The same list is filled and returned.
        /// </summary>
        private List<TreeViewGroup> GetAllGroup(List<TreeViewGroup> listgroup,TreeViewItem item)
        {
            if (item is TreeViewGroup)
            {
                listgroup.Add(item as TreeViewGroup);
            }
            for (int i = 0; i < item.Items.Count; i++)
            {
                TreeViewItem titem = item.Items[i] as TreeViewItem;
                if (titem is TreeViewGroup)
                {
                    listgroup.Add(titem as TreeViewGroup);
                    if (titem.Items.Count > 0)
                    {
                        for (int j = 0; j < titem.Items.Count; j++)
                        {
                            GetAllGroup(listgroup, titem.Items[j] as TreeViewItem);
                        }
                    }
                }
            }
            return listgroup;
        }

        /// <summary>
        /// Looks only at the direct children of item and returns the first leaf whose ID matches,
        /// or null when none does.
        /// </summary>
        private TreeViewLeaf GetLeaf(TreeViewItem item,int compid)
        {
            for (int i = 0; i < item.Items.Count; i++)
            {
                if (item.Items[i] is TreeViewLeaf)
                {
                    TreeViewLeaf leaf = item.Items[i] as TreeViewLeaf;
                    if (leaf.ID == compid)
                    {
                        return leaf;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both out values stay null when no resource group holds the ID. The break leaves only the
        /// inner loop, so later groups are still scanned and a later match replaces an earlier one.
        /// </summary>
        private void GetLeaf(int compid,out TreeViewItem group, out TreeViewLeaf leaf)
        {
            group = null;
            leaf = null;
            var groupitems = GetAllResGroup();
            for (int i = 0; i < groupitems.Count; i++)
            {
                TreeViewItem groupitem = groupitems[i];
                if (groupitem.Items.Count > 0)
                {
                    for (int j = 0; j < groupitem.Items.Count; j++)
                    {
                        if (groupitem.Items[j] is TreeViewLeaf)
                        {
                            TreeViewLeaf tleaf = groupitem.Items[j] as TreeViewLeaf;
                            if (tleaf.ID == compid)
                            {
                                leaf = tleaf;
                                group = groupitem;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Guards the one-time setup in ScrollToView.
        /// </summary>
        bool IsBound = false;
        private bool IsLoadedKf = false;
        /// <summary>
        /// Set in ScrollToView and read by AsyBindData for the wait dialog.
        /// </summary>
        MainWindow mainwin = null;
    }
}
