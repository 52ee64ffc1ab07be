/*
 * Loads contact data into two trees, a group tree and a person tree, and shows the chat history of
 * the selected person. ScrollToView does the first load once, choosing the source by currType.
 * Picking a group fills the person tree and then sets each person's logo. Picking a person sets
 * the name label and loads that person's history page. Data is fetched on thread-pool tasks, and
 * every control change is passed back through Dispatcher.Invoke. Because Invoke is synchronous,
 * values set inside an Invoke can be read by the task on the next line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using Galrarix.Wpf;
using Galrarix.Wpf.Utility;
using Galrarix.Wpf.Controls;
using System.Threading;
using System.Threading.Tasks;
using Galrarix.Data;
using Res = Galrarix.B.Properties.Resources;

namespace Galrarix.B
{
    /// <summary>
    /// Selects which data source ScrollToView binds and which handler runs on group selection;
    /// Recent has no group tree at all.
    /// </summary>
    public enum BindType
    {
        /// <summary>
        /// 绑定我的好友
        /// </summary>
        Link = 0,
        /// <summary>
        /// 绑定我的单位
        /// </summary>
        Org = 1,
        /// <summary>
        /// 绑定最近联系人
        /// </summary>
        Recent = 2
    }
}
namespace Galrarix.B
{
    /// <summary>
    /// ucViewMsg.xaml 的交互逻辑
    /// </summary>
    public partial class ucViewMsg : UserControl, IScrollPanelItem
    {
        /// <summary>
        /// currType must be set before Loaded fires and before ScrollToView runs, since both read
        /// it; if it is never set it stays Link, the zero value.
        /// </summary>
        public ucViewMsg()
        {
            InitializeComponent();
        }
        public BindType currType { get; set; }

        /// <summary>
        /// Set once per instance and never cleared in this class, so only the first ScrollToView
        /// call fetches anything.
        /// </summary>
        private bool IsBound;

        /// <summary>
        /// MinWidth is cleared before Width because WPF clamps a column to its MinWidth; with Width
        /// alone the group column would stay visible in Recent mode.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (currType == BindType.Recent)
            {
                gridMain.ColumnDefinitions[0].MinWidth = 0;
                gridMain.ColumnDefinitions[0].Width = new GridLength(0);
            }
        }

        /// <summary>
        /// Each binder returns at once and does its fetching on a background task; a currType
        /// outside the three cases does nothing.
        /// </summary>
        public void ScrollToView()
        {
            switch (currType)
            {
                case BindType.Link: BindLink(); break;
                case BindType.Org: BindOrg(); break;
                case BindType.Recent: BindRecent(); break;
            }
        }
        void BindLink()
        {
            try
            {
                // The flag is tested and set on the calling thread before the task starts, so a
                // second call made before the data arrives starts no second fetch.
                if (!IsBound)
                {
                    IsBound = true;
                    Task.Factory.StartNew(() =>
                    {
                        // A null result leaves the tree empty, and the flag is already set, so
                        // later calls do not fetch again.
                        var linkMan = MyResource.GetGroupList(false);
                        if (linkMan != null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // 4 and 5 are the same group ids that BindLinkPerson tests: 5
                                // loads the public list and 4 loads the friend list.
                                treeGroup.BindSourceByFixedParent(new int[] { 4, 5 }, linkMan, null);
                                // Selecting the first group raises treeGroup_SelectedItemChanged,
                                // so its people are loaded without a click.
                                if (treeGroup.Items.Count > 0)
                                {
                                    (treeGroup.Items[0] as TreeViewItem).IsSelected = true;
                                    (treeGroup.Items[0] as TreeViewItem).IsExpanded = true;
                                }
                            }));
                        }
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        void BindOrg()
        {
            try
            {
                if (!IsBound)
                {
                    IsBound = true;
                    Task.Factory.StartNew(() =>
                    {
                        var listgroup = CompanyGroup.GetWholeList();
                        if (listgroup != null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // Top-level groups here are the ones with ParentID 0, which
                                // BindOrgPerson treats as the whole company.
                                treeGroup.BindSourceByZeroParent(listgroup, null);
                                if (treeGroup.Items.Count > 0)
                                {
                                    (treeGroup.Items[0] as TreeViewItem).IsSelected = true;
                                    (treeGroup.Items[0] as TreeViewItem).IsExpanded = true;
                                }
                            }));
                        }
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }
        void BindRecent()
        {
            try
            {
                if (!IsBound)
                {
                    IsBound = true;
                    Task.Factory.StartNew(() =>
                    {
                        // Recent contacts go straight into the person tree with no group level.
                        // Leaves bound here can carry a RecentLinkObj, which
                        // treePerson_SelectedItemChanged reads when the id is not positive.
                        var listlefaf = RecentLink.GetList(0);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (listlefaf != null)
                            {
                                // Selecting the first leaf triggers
                                // treePerson_SelectedItemChanged, which loads that person's
                                // history.
                                treePerson.BindSourceByNoGroup(listlefaf, true);
                                if (treePerson.Items.Count > 0)
                                {
                                    (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                                }
                            }
                        }));
                        // Runs after the synchronous Invoke above, so the leaves already exist
                        // when logos are set.
                        ReBindLogo();
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }
        public int Total;
        public int ItemType;
        /// <summary>
        /// Page number passed to chatHistory.Load; nothing in this class changes it, so every load
        /// asks for page 1.
        /// </summary>
        public int Page = 1;
        public int Count = 50;
        public string CurrentFr = "";
        /// <summary>
        /// Each group selection starts its own task. The static locks inside the binders make fast
        /// clicks run one after another instead of clearing and filling treePerson at the same
        /// time.
        /// </summary>
        private void treeGroup_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            switch (currType)
            {
                case BindType.Link:
                    Task.Factory.StartNew(() =>
                    {
                        // Logos are set after the people are bound, in the same task, so
                        // ReBindLogo sees the new leaves.
                        BindLinkPerson();
                        ReBindLogo();
                    });
                    break;
                case BindType.Org:
                    Task.Factory.StartNew(() =>
                    {
                        BindOrgPerson();
                        ReBindLogo();
                    });
                    break;
                default: break;
            }
        }

        public int SelectMsgID;
        public static int SelectedMsg = 0;

        public string dataJson = "";
        private void treePerson_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // The leaf's ID is read here on the UI thread, before the task starts, because the
                // task must not touch the leaf directly.
                TreeViewLeaf SelectPerson = treePerson.SelectedItem as TreeViewLeaf;
                if (SelectPerson != null)
                {
                    // Captured by the lambdas below. It stays 0 when User.GetInfo returns null,
                    // and Load is then called with user id 0.
                    int targetuserid = 0;
                    int selectid = SelectPerson.ID;
                    Task.Factory.StartNew(() =>
                    {
                        // A positive id is a real user looked up by id. Otherwise the leaf came
                        // from the recent list and its RecentLinkObj supplies the friend's id and
                        // name.
                        if (selectid > 0)
                        {
                            var chatUser = User.GetInfo(selectid, DataLevel.Level1, false);
                            if (chatUser != null)
                            {
                                targetuserid = chatUser.ID;
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    lbUserName.Text = string.Format("{0}({1})", chatUser.ViewName, chatUser.MelvariaNumber);
                                }));
                            }
                        }
                        else
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // DataContext belongs to a UI element, so it is read inside
                                // Invoke.
                                var item = SelectPerson.DataContext as RecentLinkObj;
                                targetuserid = item.FriendUserID;
                                lbUserName.Text = string.Format("{0}({1})", item.FriendName, item.FriendName);
                            }));
                        }
                        // Runs only after the earlier Invoke has returned, so targetuserid is
                        // already set when the history loads.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            chatHistory.Load(targetuserid, Page);
                        }));
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Static, so every ucViewMsg instance shares this lock, not just this one.
        /// </summary>
        static object locklink = new object();
        /// <summary>
        /// 我的好友绑定
        /// </summary>        
        private void BindLinkPerson()
        {
            try
            {
                lock (locklink)
                {
                    bool IsBindLink = false;
                    TreeViewGroup newItem = null;
                    // Clearing the tree and reading the selected group happen in one synchronous
                    // Invoke, so newItem is set before its ID is tested below.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        treePerson.Items.Clear();
                        newItem = treeGroup.SelectedItem as TreeViewGroup;
                    }));
                    List<BaseLeaf> listuser = new List<BaseLeaf>();
                    List<BaseGroup> listgroup = new List<BaseGroup>();

                    // Records which mode bound people last: 0 here, 1 in BindOrgPerson.
                    UserObj.CurrentGroupType = 0;
                    // Group 5 binds the public list, fetched with argument 11. Group 4 binds every
                    // friend. Any other group falls through to the subgroup filter below.
                    if (newItem.ID == 5)
                    {
                        listuser = User.GetPublicList(11);
                        if (listuser != null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // IsBindLink is set inside the Invoke, but Invoke returns only
                                // after the lambda runs, so the test below sees true.
                                IsBindLink = true;
                                treePerson.BindSourceByNoGroup(listuser, false);
                                if (treePerson.Items.Count > 0)
                                {
                                    (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                                }
                            }));
                        }
                    }
                    else
                    {
                        listuser = MyResource.GetFriendList(false);
                        if (newItem.ID == 4 && listuser != null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                IsBindLink = true;
                                treePerson.BindSourceByNoGroup(listuser, false);
                                if (treePerson.Items.Count > 0)
                                {
                                    (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                                }
                            }));
                        }
                    }

                    // Gathers the group's own friends, then the friends of each descendant group.
                    // For example, if group 7 has child 8 and 8 has child 9, hq is [8, 9] and the
                    // list holds friends with GroupID 7, then 8, then 9.
                    if (!IsBindLink)
                    {
                        List<BaseLeaf> listorguser = new List<BaseLeaf>();
                        // The empty list passed in is the accumulator that GetChildGroup fills and
                        // returns.
                        List<BaseGroup> hq = GetChildGroup(newItem.ID, new List<BaseGroup>());
                        listorguser = new List<BaseLeaf>();
                        if (listuser != null)
                        {
                            listorguser = listuser.FindAll(x => x.GroupID == newItem.ID);
                        }
                        if (listorguser == null)
                        {
                            listorguser = new List<BaseLeaf>();
                        }
                        foreach (var item in hq)
                        {
                            foreach (var item1 in listuser.FindAll(x => x.GroupID == item.ID))
                            {
                                listorguser.Add(item1);
                            }
                        }
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (listorguser != null)
                            {
                                treePerson.BindSourceByNoGroup(listorguser, false);
                                if (treePerson.Items.Count > 0)
                                {
                                    (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                                }
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Shared by all instances, like locklink, and serializes the organization bindings.
        /// </summary>
        static object lockorg = new object();
        /// <summary>
        /// 单位组织绑定
        /// </summary>        
        private void BindOrgPerson()
        {
            try
            {
                lock (lockorg)
                {
                    bool IsBindOrg = false;
                    TreeViewGroup newItem = null;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        treePerson.Items.Clear();
                        newItem = treeGroup.SelectedItem as TreeViewGroup;
                    }));
                    List<BaseLeaf> listuser = new List<BaseLeaf>();
                    List<BaseGroup> listgroup = new List<BaseGroup>();
                    // Marks organization mode for code that reads UserObj.CurrentGroupType.
                    UserObj.CurrentGroupType = 1;

                    listuser = User.GetCompanyOrgUserList(false);
                    // Takes the logged-in user out of the list, so the user never appears as their
                    // own contact.
                    if (listuser.Find(x => x.ID == UserConfig.LoginUserID) != null) listuser.Remove(listuser.Find(x => x.ID == UserConfig.LoginUserID));//去除自己

                    // A top-level group, with ParentID 0, shows the whole company list without
                    // filtering by group.
                    if (newItem.ParentID == 0 && listuser != null)//集团内人员
                    {
                        IsBindOrg = true;

                        Dispatcher.Invoke(new Action(() =>
                        {
                            treePerson.BindSourceByNoGroup(listuser, false);
                            if (treePerson.Items.Count > 0)
                            {
                                (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                            }
                        }));
                    }

                    if (!IsBindOrg)
                    {
                        // For a nested group, people come from the group itself plus every
                        // descendant group, in the order GetChildGroup returns them.
                        listgroup = GetChildGroup(newItem.ID, new List<BaseGroup>());
                        List<BaseLeaf> listorguser = new List<BaseLeaf>();
                        listorguser = listuser.FindAll(x => x.GroupID == newItem.ID);
                        if (listorguser == null)
                        {
                            listorguser = new List<BaseLeaf>();
                        }
                        if (listgroup != null)
                        {
                            foreach (var item in listgroup)
                            {
                                List<BaseLeaf> templist = listuser.FindAll(x => x.GroupID == item.ID);
                                if (templist != null)
                                {
                                    foreach (var item1 in templist)
                                    {
                                        listorguser.Add(item1);
                                    }
                                }
                            }
                            Dispatcher.Invoke(new Action(() =>
                            {
                                if (listorguser != null)
                                {
                                    treePerson.BindSourceByNoGroup(listorguser, false);
                                    if (treePerson.Items.Count > 0)
                                    {
                                        (treePerson.Items[0] as TreeViewItem).IsSelected = true;
                                    }
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 获取下级组织
        /// </summary>
        private List<BaseGroup> GetChildGroup(int parid, List<BaseGroup> listgroup)
        {
            // Depth-first: each child is added, then all of its descendants, then the next
            // sibling. With groups 2 and 3 under 1 and group 4 under 2, parid 1 yields [2, 4, 3].
            // The full group list is fetched again at every level of recursion.
            var list = CompanyGroup.GetWholeList();
            var child = list.FindAll(x => x.ParentID == parid);
            if (child != null)
            {
                foreach (var item in child)
                {
                    listgroup.Add(item);
                    // Recursion happens only when the child has children of its own; a call for a
                    // leaf group would add nothing.
                    bool ishave = list.Find(x => x.ParentID == item.ID) != null;
                    if (ishave)
                    {
                        GetChildGroup(item.ID, listgroup);//递归自己   
                    }
                }
            }
            return listgroup;
        }

        /// <summary>
        /// Runs on a background thread. The pause gives the UI thread time to apply the templates
        /// of the leaves it just bound. FindName returns null for a leaf whose template is not
        /// applied yet, and that leaf keeps its old background.
        /// </summary>
        void ReBindLogo()
        {
            Thread.Sleep(300);
            ItemCollection coll = null;
            Dispatcher.Invoke(new Action(() =>
            {
                coll = treePerson.Items;
            }));
            try
            {
                for (int i = 0; i < coll.Count; i++)
                {
                    if (coll[i] is TreeViewLeaf)
                    {
                        var treeleaf = coll[i] as TreeViewLeaf;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // Leaves are expanded so that their templates build the named parts
                            // searched for below.
                            if (!treeleaf.IsExpanded) treeleaf.IsExpanded = true;
                        }));
                        string logopath = "";
                        // The user's company id is needed to build the logo path; when the user is
                        // not found, 0 is passed instead.
                        var cuser = User.GetInfo(treeleaf.ID, DataLevel.Level1, false);
                        if (cuser != null)
                        {
                            logopath = ImageUtility.GetUserLogoPath(treeleaf.ID, cuser.CompID, false, "");
                        }
                        else
                        {
                            logopath = ImageUtility.GetUserLogoPath(treeleaf.ID, 0, false, "");
                        }
                        Border bord = null;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            ControlTemplate myControlTemplate = treeleaf.Template;
                            // "logopath" names a Border inside the leaf's control template; the
                            // Border's Background shows the user's logo.
                            bord = myControlTemplate.FindName("logopath", treeleaf) as Border;
                        }));
                        if (bord != null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // The brush is created inside Invoke because a WPF brush used by a
                                // control must belong to the UI thread.
                                bord.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
    /// <summary>
    /// Handler signature that receives a user id and a file path.
    /// </summary>
    public delegate void SendFileEventHandler(int userId, string filePath);
}
namespace Galrarix.Unitly
{
    /// <summary>
    /// The numbers are set explicitly and skip 4 through 8. Casting an int outside 1, 2, 3 and 9 to
    /// this enum gives an unnamed value, not an error.
    /// </summary>
    public enum TextContentType : int
    {
        //一般文本
        Text = 1,
        //表情方式的图片
        FaceIcon = 2,
        //实体图片
        Image = 3,
        //换行|＜BR
        BR = 9
    }
}
