/*
 * Side panel that shows a company's contact details and a tree of its public groups and users.
 * Init loads the data once on a background task and widens the panel. LoadCompanyInfo fetches the
 * data off the UI thread and writes the labels and the tree through the Dispatcher. Expanding a
 * group later loads each user leaf's logo in the background and marks the group as done in its
 * Tag. Width changes are passed to the owner window.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B
{
    public partial class ucChatRightCompany : DockPanel
    {
        public ucChatRightCompany()
        {
            this.InitializeComponent();
            this.treeGroup.NodeExpanded += TreeGroup_NodeExpanded;
        }

        private void TreeGroup_NodeExpanded(TreeViewGroup groupNode)
        {
            // A Tag of true means this group's logos were already loaded, so later expansions do
            // nothing.
            if (groupNode.Tag != null && MdConvert.ToBoolean(groupNode.Tag, false))
            {
                return;
            }
            ItemCollection coll = groupNode.Items;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Thread.Sleep(300);
                try
                {
                    for (int i = 0; i < coll.Count; i++)
                    {
                        if (coll[i] is TreeViewLeaf)
                        {
                            TreeViewLeaf leaf = coll[i] as TreeViewLeaf;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (!leaf.IsExpanded)
                                {
                                    leaf.IsExpanded = true;
                                }
                            }));

                            string logopath = "";
                            // User info is fetched off the UI thread; when it is null, company id
                            // 0 is used to build the logo path.
                            UserObj user = User.GetInfo(leaf.ID, DataLevel.Level2, false);
                            if (user != null)
                            {
                                logopath = ImageUtility.GetUserLogoPath(leaf.ID, user.CompID, false);
                            }
                            else
                            {
                                logopath = ImageUtility.GetUserLogoPath(leaf.ID, 0, false);
                            }

                            ControlTemplate templete = null;
                            System.Windows.Controls.Border border = null;
                            // The template part named "logopath" is looked up on the UI thread; if
                            // the template has no such Border, the leaf keeps its default
                            // background.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                templete = leaf.Template;
                                border = templete.FindName("logopath", leaf) as System.Windows.Controls.Border;
                            }));
                            if (border != null)
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    border.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                                }));
                            }
                        }
                    }
                    // Tag is set only after every leaf is handled; an exception skips this line,
                    // so the next expansion tries the whole group again.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        groupNode.Tag = true;
                    }));
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// Set by Init so the company data loads at most once, and so CloseMe shrinks the owner
        /// only after a load.
        /// </summary>
        private bool IsDataLoaded;
        public void Init(int userId, int compId)
        {
            // Loading happens only when there is no user id and the company id is positive. For
            // example, Init(0, 5) loads company 5, while Init(7, 5) and Init(0, 0) do nothing.
            if (!this.IsDataLoaded && userId == 0 && compId>0)
            {
                this.IsDataLoaded = true;
                System.Threading.Tasks.Task.Factory.StartNew(() => { LoadCompanyInfo(compId); });
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ChatUtility.ChatControl(this).ShowCompanyInfo();
                    // The width change raises DockPanel_SizeChanged, which asks the owner to grow.
                    this.Width = 200;
                }));
            }
        }
        internal void CloseMe()
        {
            if (this.IsDataLoaded)
            {
                ChatUtility.Owner(this).IncreaseCompInfoWidth(false);
            }
        }

        private void LoadCompanyInfo(int compId)
        {
            // Runs on a worker thread; a null company leaves every label and the tree empty.
            CompanyObj comp = Galrarix.B.Company.GetInfo(compId,DataLevel.Level2);
            if (comp == null)
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // Each title and value is written only when its field is non-empty, so a missing
                // contact shows no bare title.
                if (!string.IsNullOrEmpty(comp.Phone))
                {
                    lblPhoneTitle.Text = "手机：";
                    lblPhone.Text = comp.Phone;
                }
                if (!string.IsNullOrEmpty(comp.Tel))
                {
                    lblTelTitle.Text = "座机：";
                    lblTel.Text = comp.Tel;
                }
                if (!string.IsNullOrEmpty(comp.Fax))
                {
                    lblFaxTitle.Text = "传真：";
                    lblFax.Text = comp.Fax;
                }
                if (!string.IsNullOrEmpty(comp.EMail))
                {
                    lblEmailTitle.Text = "邮箱：";
                    lblEmail.Text = comp.EMail;
                }
                if (!string.IsNullOrEmpty(comp.Address))
                {
                    lblAddressTitle.Text = "地址：";
                    lblAddress.Text = comp.Address;
                }
            }));

            // Both lists are fetched before switching to the UI thread, so the dispatcher call
            // only binds.
            List<Galrarix.BaseGroup> publicGroup = Galrarix.B.CompanyGroup.GetPublicList(compId);
            List<Galrarix.BaseLeaf> publicMans = Galrarix.B.User.GetPublicList(compId);
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The shared CurrentGroupType is set to 1 just before the tree is bound from the
                // public groups and users.
                UserObj.CurrentGroupType = 1;
                this.treeGroup.BindSourceByNoFixedParent(publicGroup, publicMans);
            }));
        }

        #region UIEvent Methods ////////////////////////////////////
        private void DockPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                // Any growth in width asks the owner to widen; any shrink asks it to narrow.
                ChatUtility.Owner(this).IncreaseCompInfoWidth(e.NewSize.Width > e.PreviousSize.Width);
            }
        }
        #endregion
    }
}
