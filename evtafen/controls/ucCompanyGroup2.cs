/*
 * Shows the company's organisation chart as a tree. Departments come from
 * CompanyGroup.GetWholeList and staff members from User.GetCompanyOrgUserList; both are fetched on
 * a background task and pushed into the tree through Dispatcher.Invoke. Nothing loads until
 * ScrollToView first runs, which also subscribes to the CommonDeleteEvent notifications. Those
 * notifications then keep the tree in step by adding, removing, renaming or moving department and
 * member nodes in place. When a department is expanded its members' logos are filled in once,
 * marked by the node's Tag, and a change of logged-in user clears the tree and reloads it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Galrarix;
using Galrarix.Wpf.Controls;
using System.Threading.Tasks;
using System.Threading;
using Galrarix.Wpf.Utility;
using System.ContinuousRun;
namespace Galrarix.B.controls
{
    internal class ucCompanyGroup2 : TreeViewEx,IScrollPanelItem
    {
        /// <summary>
        /// Set on the first ScrollToView so the static event handlers are added only once, however
        /// often the control is scrolled into view.
        /// </summary>
        bool IsBound;
        /// <summary>
        /// True once members have been loaded; ExpandTree does nothing while it is set, and a
        /// change of user clears it so members are fetched again.
        /// </summary>
        bool IsExpaned;
        /// <summary>
        /// Taken from the hosting window on the first ScrollToView and used to show and close the
        /// wait dialog.
        /// </summary>
        MainWindow mainwin;
        #region IScrollPanelItem Members

        public void ScrollToView()
        {
            // Every step inside runs on the first call only. mainwin is assigned before any
            // handler is subscribed, so the handlers and BindGroup find it set.
            if (!IsBound)
            {
                mainwin = Window.GetWindow(this) as MainWindow;
                this.NodeExpanded += new NodeExpandedHandler(UcCompanyGroup2_NodeExpanded);
                CommonDeleteEvent.SetChangeCompGroup += new CommonDeleteEvent.ChangeCompGroup(CommonDeleteEvent_SetChangeCompGroup);
                CommonDeleteEvent.SetChangeCompMember += new CommonDeleteEvent.ChangeCompMember(CommonDeleteEvent_SetChangeCompMember);
                CommonDeleteEvent.SetChangeCurrUser += new CommonDeleteEvent.ChangeCurrUser(CommonDeleteEvent_SetChangeCurrUser);
                IsBound = true;
                // With no logged-in user (ID 0 or less) nothing is loaded, but the handlers stay
                // subscribed, so a later user change still triggers the load.
                if (UserConfig.LoginUserID > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        BindGroup(false);
                    });
                }
            }
        }

        void CommonDeleteEvent_SetChangeCurrUser()
        {
            IsExpaned = false;
            // The tree is emptied on the calling thread before the background reload starts, and
            // IsExpaned is reset so ExpandTree fetches members again, passing isreload as true.
            Items.Clear();

            if (UserConfig.LoginUserID > 0)
            {
                Task.Factory.StartNew(() =>
                {
                    BindGroup(true);
                });
            }
        }




        void UcCompanyGroup2_NodeExpanded(TreeViewGroup groupNode)
        {
            // A Tag of true means this department's logos were already filled in, so the work is
            // not repeated.
            if (groupNode.Tag != null && groupNode.Tag.ToBoolean(false)==true)
            {
                return;
            }
            ItemCollection coll= groupNode.Items;

            Task.Factory.StartNew(() =>
            {
                // The scan runs on a worker thread and first waits 300 ms. Every read or write of
                // a UI element inside it is sent back to the UI thread with Dispatcher.Invoke.
                Thread.Sleep(300);
                try
                {

                    for (int d = 0; d < coll.Count; d++)
                    {
                        if (coll[d] is Galrarix.Wpf.Controls.TreeViewLeaf)
                        {
                            Galrarix.Wpf.Controls.TreeViewLeaf leaf = coll[d] as Galrarix.Wpf.Controls.TreeViewLeaf;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (!leaf.IsExpanded)
                                {
                                    leaf.IsExpanded = true;
                                }
                            }));


                            string logopath = "";
                            // When user details are found, the company ID is passed along with the
                            // user ID to pick the logo path; otherwise only the user ID is used.
                            UserObj u = User.GetInfo(leaf.ID);
                            if (u != null)
                            {
                                logopath = ImageUtility.GetUserLogoPath(leaf.ID, u.CompID);
                            }
                            else
                            {
                                logopath = ImageUtility.GetUserLogoPath(leaf.ID);

                            }
                            Border logo = null;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                ControlTemplate t = leaf.Template as ControlTemplate;
                                // The logo goes into the Border named logopath in the leaf's
                                // control template; a leaf whose template has no such element is
                                // skipped.
                                logo = t.FindName("logopath", leaf) as Border;
                            }));
                            if (logo != null)
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                  {
                                      logo.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                                  }));
                            }





                        }
                    }
                    // Tag is set only after every leaf is processed. An exception skips this step
                    // and is swallowed, so the next expansion tries again.
                    this.Dispatcher.Invoke(new Action(() =>
                      {
                          groupNode.Tag = true;
                      }));
                }
                catch (Exception) { }

            }
                );
        }
        void BindGroup(bool isreload)
        {
            try
            {
                // isreload only chooses the wait message: a refresh message for a user change, a
                // loading message for the first load.
                if (isreload)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        mainwin.ShowWait("正在刷新数据...");
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        mainwin.ShowWait("正在加载组织架构...");
                    }));

                }

                // Runs on the background task; only the UI updates are marshalled to the
                // dispatcher.
                List<Galrarix.BaseGroup> listgroup = CompanyGroup.GetWholeList();
                if (listgroup != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.BindSourceByZeroParent(listgroup, null);
                    }));
                    // Only the first root node is expanded, and members are loaded only when at
                    // least one department was bound.
                    if (Items.Count > 0)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            (Items[0] as TreeViewItem).IsExpanded = true;
                        }));
                        ExpandTree(isreload);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The wait dialog is closed even when loading throws, because exceptions from the
                // load are swallowed above.
                this.Dispatcher.Invoke(new Action(() =>
                {

                    if (mainwin.wait != null)
                    {

                        mainwin.wait.Close();

                    }
                }));
            }


        }

        void ExpandTree(bool isreload)
        {
          
            if (!IsExpaned)
            {
                IsExpaned = true;
                List<Galrarix.BaseLeaf> listleaf = User.GetCompanyOrgUserList(isreload);
                // Members whose OrgGroupID converts to 0 belong to no department and are dropped
                // before binding.
                listleaf.RemoveAll(x => ((x as UserObj).OrgGroupID).ToInt32() == 0);
                if (listleaf != null)
                {

                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            UserObj.CurrentGroupType = 1;
                            this.BindSourceByNoGroup(listleaf, true);
                        }));

                }
            }


        }

        void CommonDeleteEvent_SetChangeCompMember(object Member, ActionType type)
        {
            List<Galrarix.Wpf.Controls.TreeViewGroup> listallgroup = new List<Galrarix.Wpf.Controls.TreeViewGroup>();

            // The department list is rebuilt from the first root on every notification; with an
            // empty tree it stays empty, so every Find below returns null.
            if (this.Items.Count > 0)
            {
                GetAllGroup(listallgroup, this.Items[0] as TreeViewItem);
            }
            UserObj user = Member as UserObj;
            switch (type)
            {
                case ActionType.Add:
                    {
                        // Find returns null when the department is not in the tree, and the staff
                        // member is then not added.
                        TreeViewGroup group = listallgroup.Find(x => x.ID == user.OrgGroupID);
                        TreeViewLeaf member = new TreeViewLeaf() { ID = user.ID, LeafType = (byte)LeafType.Member, DataContext = user };
                        if (group != null)
                        {
                            group.Items.Add(member);
                        }
                    }
                    break;
                case ActionType.Delete:
                    // Delete looks only among the direct children of the member's current
                    // department node, so a leaf filed elsewhere stays in place.
                    TreeViewItem group1 = listallgroup.Find(x => x.ID == user.OrgGroupID);

                    TreeViewLeaf delmember = group1 == null ? null : GetLeaf(group1, user.ID);
                    if (delmember != null)
                    {
                        group1.Items.Remove(delmember);
                    }

                    break;

                case ActionType.Update:
                case ActionType.Move:
                    TreeViewItem oldtren;
                    TreeViewLeaf selmemberleaf;
                    // Update and Move both search the whole tree for the existing leaf, since its
                    // old department is not known from the notification.
                    GetLeaf(user.ID, out oldtren, out selmemberleaf);
                    TreeViewGroup selgroup = listallgroup.Find(x => x.ID == user.OrgGroupID);
                    // Nothing changes unless both the leaf and its target department are found. An
                    // Update with an unchanged department still removes and re-adds the leaf, so
                    // it ends up last among that department's items.
                    if (selmemberleaf != null && selgroup != null)
                    {
                        if (oldtren != null)
                        {
                            oldtren.Items.Remove(selmemberleaf);
                        }
                        selmemberleaf.DataContext = user;
                        selgroup.Items.Add(selmemberleaf);
                    }
                    break;


            }

            // Called after every action, including when nothing was found.
            this.UpdateLeafCount();
        }

        void CommonDeleteEvent_SetChangeCompGroup(object group, ActionType type)
        {
            List<Galrarix.Wpf.Controls.TreeViewGroup> listallgroup = new List<Galrarix.Wpf.Controls.TreeViewGroup>();
            if (this.Items.Count > 0)
            {
                GetAllGroup(listallgroup, this.Items[0] as TreeViewItem);
            }
            BaseGroup orggroup = group as BaseGroup;

            switch (type)
            {
                case ActionType.Add:
                    {
                        // The parent department must already be in the tree; if Find returns null,
                        // the Add call throws NullReferenceException.
                        TreeViewGroup parentgroup = listallgroup.Find(x => x.ID == orggroup.ParentID);
                        TreeViewGroup newGroup = new TreeViewGroup(this) { Text = orggroup.Name, ID = orggroup.ID, ParentID = orggroup.ParentID };
                        parentgroup.Items.Add(newGroup);
                    }
                    break;
                case ActionType.Delete:
                    {
                        TreeViewGroup parentgroup = listallgroup.Find(x => x.ID == orggroup.ParentID);
                        TreeViewGroup removegroup = listallgroup.Find(x => x.ID == orggroup.ID);
                        parentgroup.Items.Remove(removegroup);
                    }
                    break;
                case ActionType.Update:
                    {
                        TreeViewGroup parentgroup = listallgroup.Find(x => x.ID == orggroup.ParentID);
                        TreeViewGroup renamegroup = listallgroup.Find(x => x.ID == orggroup.ID);
                        // Keeps the member-count suffix from the last '['. For example, header
                        // "Sales [12]" renamed to "Marketing" becomes "Marketing [12]". A header
                        // with no '[' makes LastIndexOf return -1, and Substring throws.
                        string countstr = renamegroup.Header.ToString().Substring(renamegroup.Header.ToString().LastIndexOf('['));
                        renamegroup.Header = orggroup.Name + " " + countstr;
                    }
                    break;
                case ActionType.Move:
                    TreeViewGroup movegroup = listallgroup.Find(x => x.ID == orggroup.ID);
                    // The old parent is resolved from movegroup.ParentID before that property is
                    // overwritten below; reversing the order would look up the new parent twice.
                    TreeViewGroup oldparent = listallgroup.Find(x => x.ID == movegroup.ParentID);
                    TreeViewGroup newparentgroup = listallgroup.Find(x => x.ID == orggroup.ParentID);
                    oldparent.Items.Remove(movegroup);
                    movegroup.ParentID = orggroup.ParentID;
                    newparentgroup.Items.Add(movegroup);
                    break;
            }

            this.UpdateLeafCount();

        }



        /// <summary>
        /// Walks the tree depth first and appends each TreeViewGroup to listgroup, returning that
        /// same list; leaves are visited but not added.
        /// </summary>
        List<TreeViewGroup> GetAllGroup(List<TreeViewGroup> listgroup, TreeViewItem item)
        {

            if (item is TreeViewGroup)
            {
                listgroup.Add(item as TreeViewGroup);
            }
            for (int d = 0; d < item.Items.Count; d++)
            {
                TreeViewItem part = item.Items[d] as TreeViewItem;
                if (part is TreeViewGroup)
                {
                    listgroup.Add(part as TreeViewGroup);
                    if (part.Items.Count > 0)
                    {
                        for (int e = 0; e < part.Items.Count; e++)
                        {
                            GetAllGroup(listgroup, part.Items[e] as TreeViewItem);
                        }

                    }

                }
            }

            return listgroup;
        }
        /// <summary>
        /// Checks only the direct children of item and returns the first leaf with the given user
        /// ID, or null.
        /// </summary>
        TreeViewLeaf GetLeaf(TreeViewItem item, int userid)
        {
            for (int d = 0; d < item.Items.Count; d++)
            {
                if (item.Items[d] is TreeViewLeaf)
                {
                    TreeViewLeaf leaf = item.Items[d] as TreeViewLeaf;
                    if (leaf.ID == userid)
                    {
                        return leaf;
                    }
                }
            }
            return null;


        }
        void GetLeaf(int userid, out TreeViewItem group, out TreeViewLeaf leaf)
        {
            group = null;
            leaf = null;
            List<Galrarix.Wpf.Controls.TreeViewGroup> listallgroup = new List<Galrarix.Wpf.Controls.TreeViewGroup>();
            if (this.Items.Count > 0)
            {
                GetAllGroup(listallgroup, this.Items[0] as TreeViewItem);
            }
            // The break leaves only the inner loop, so scanning continues through later
            // departments; if a user ID appears twice, the last department scanned is reported.
            for (int d = 0; d < listallgroup.Count; d++)
            {
                TreeViewItem item = listallgroup[d];
                if (item.Items.Count > 0)
                {
                    for (int e = 0; e < item.Items.Count; e++)
                    {
                        if (item.Items[e] is TreeViewLeaf)
                        {
                            TreeViewLeaf newleaf = item.Items[e] as TreeViewLeaf;
                            if (newleaf.ID == userid)
                            {
                                leaf = newleaf;
                                group = item;
                                break;
                            }
                        }
                    }

                }
            }
        }

      




        #endregion
    }
}
