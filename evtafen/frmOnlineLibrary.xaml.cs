/*
 * Drives an online library window in which an embedded browser shows search pages from the
 * application's HTTP server, and four tabbed category trees filter those searches. Each tab's tree
 * is fetched on a worker thread the first time the tab is selected. Nodes that have children get a
 * hidden placeholder, so their children are fetched only when the node is first expanded.
 * Selecting a node, pressing Enter or clicking a search control builds a search URL from the
 * node's type and ID, the search text and the all/shop mode field, then navigates the browser.
 * In-window navigations lacking the marker query parameter are repeated with it, and some pop-up
 * links open cards instead of windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Galrarix;
using Galrarix.Wpf.Controls;
using System.Threading.Tasks;
using Galrarix.Net;
using Galrarix.B;
using System.Diagnostics;
using System.Drawing.Imaging;

namespace Galrarix.B
{
    /// <summary>
    /// frmOnlineLibrary.xaml 的交互逻辑
    /// </summary>
    public partial class frmOnlineLibrary : Galrarix.Wpf.Controls.BaseWindow
    {
        /// <summary>
        /// Progress overlay shown while a tab's tree loads; it is static, so it is shared by all
        /// instances of the window and reassigned by each constructor.
        /// </summary>
        static Waiting wait;
        //标识当前tab有没有加载过数据
        private bool IsLoadParts;
        private bool IsLoadMain;
        private bool IsLoadOutSource;
        private bool IsLoadSpecial;  // 专用件
        //标识网页打开的地址为什么类型（0为全部，1为商城）
        private int DestinationUrlType = 0;
        public frmOnlineLibrary()
        {
            InitializeComponent();
            this.Tag = "frmOnlineLibrary";
            wait = new Waiting("正在加载数据...", this);
            // Starts on the same type-wide qt=700 query that OpenUrl builds for the type-1 root;
            // the marker is already present, so Wb1_Navigating, hooked on the next line, would
            // leave this URL unchanged.
            wb1.Navigate(Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:1&from=sjb.webbrowser");
            wb1.Navigating += Wb1_Navigating;

            // Hooks NewWindow on a helper built over wb1.pwb; WebBrowserHelper_NewWindow then
            // decides whether a pop-up request is replaced by a card.
            WebBrowserHelper helper = new WebBrowserHelper(wb1.pwb);
            helper.NewWindow += WebBrowserHelper_NewWindow;
            // On primary screens 1400 units wide or narrower the window is maximized; otherwise
            // only the height is set to 90% of the screen height, e.g. a height of 1080 gives 972.
            if (SystemParameters.PrimaryScreenWidth <= 1400)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.90;
            }
        }
        /// <summary>
        /// Keeps the marker parameter on every in-window navigation: a URL without it is cancelled
        /// and navigated again with it appended, and that second pass goes through unchanged
        /// because it now contains the marker. A '?' after the first character means a query
        /// already exists, so '&amp;' is used; e.g. .../search/?qt=1 becomes
        /// .../search/?qt=1&amp;from=sjb.webbrowser, while .../item/5 becomes
        /// .../item/5?from=sjb.webbrowser.
        /// </summary>
        private void Wb1_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            string url = e.Uri.ToString();
            if (url.Contains("from=sjb.webbrowser") == false)
            {
                if (url.IndexOf("?") > 0)
                { url += "&from=sjb.webbrowser"; }
                else
                { url += "?from=sjb.webbrowser"; }
                e.Cancel = true;
                wb1.Navigate(url);
            }
        }
        /// <summary>
        /// Handles pop-up requests by taking the string form of the document's focused element as
        /// the link URL. Item links open a product card, and links whose host ends with the catalog
        /// suffix open a company card; in both cases e.Cancel stops the new window. Any other link
        /// leaves e.Cancel untouched.
        /// </summary>
        private void WebBrowserHelper_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            dynamic dyn = sender;
            dynamic ss = dyn.Document.activeElement;
            string url = ss.ToString();
            // Any URL containing /item anywhere counts as an item link; the marker is added the
            // same way as in Wb1_Navigating.
            if (url.Contains("/item")) 
            {

                if (url.Contains("from=sjb.webbrowser") == false)
                {
                    if (url.IndexOf("?") > 0)
                    { url += "&from=sjb.webbrowser"; }
                    else
                    { url += "?from=sjb.webbrowser"; }
                }
                Card.ShowProductInfo(url);
                e.Cancel = true;
            }
            else if(url.Trim('/').EndsWith("catalog.example"))
            {
                // Trim('/') above lets a trailing slash still match the suffix. The text after
                // '//' is cut at its first '.', so for a host made of one label plus the catalog
                // suffix, only that label reaches ShowCompanyBigCard.
                string locurl = url.ToString().Substring(url.IndexOf("//")+2);
                Card.ShowCompanyBigCard(locurl.Substring(0,locurl.IndexOf('.')));
                e.Cancel = true;
            }
        }
        #region 方法
        /// <summary>
        /// Fetches the top level of one tab's tree on a worker thread and builds the nodes on the
        /// UI thread. Types below 4 query IOnlineLibraryType with pid equal to the type; any other
        /// value queries IOnlineLibraryZY with pid 1 and fills treeSpecial. Dispatcher.Invoke
        /// blocks the worker until the UI action has run, so the overlay is up before the web call
        /// and is closed in finally whatever happens.
        /// </summary>
        private void LoadTree(int type)
        {
            Task task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        wait.ShowWait();
                    }));
                    //加载类型库
                    if (type < 4)
                    {
                        Dictionary<string, string> dicpara = new Dictionary<string, string>();
                        dicpara.Add("pid", type.ToString());
                        Dictionary<string, object> dicdata = WebAPI.Get(InterfaceUrl.IOnlineLibraryType, dicpara).GetList();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            //添加标题
                            ucTreeViewItem titleitem = new ucTreeViewItem();
                            titleitem.IconVisibility = Visibility.Collapsed;
                            titleitem.Header = "所有分类";
                            // The root carries an empty ID, which OpenUrl and Search turn into a
                            // type-wide query rather than a category query.
                            TreeNodeStruct titlestruct = new TreeNodeStruct(type.ToString(), "", "", "");
                            titleitem.Tag = titlestruct;
                            // When State is not "1", the root is still added, just with no
                            // children.
                            if (dicdata["State"].ToString() == "1")
                            {
                                ArrayList arrdata = (ArrayList)dicdata["Rows"];

                                for (int i = 0; i < arrdata.Count; i++)
                                {
                                    Dictionary<string, object> arrtable = (Dictionary<string, object>)arrdata[i];
                                    // Each row becomes a node whose Tag holds the type, CID, CName
                                    // and CPath. The type is passed down to every descendant, so
                                    // AddChildNode and OpenUrl know which service and query form
                                    // to use.
                                    TreeNodeStruct struc = new TreeNodeStruct(type.ToString(), arrtable["CID"].ToString(), arrtable["CName"].ToString(), arrtable["CPath"].ToString());
                                    ucTreeViewItem item = new ucTreeViewItem();
                                    item.Header = struc.PName;
                                    item.IconVisibility = Visibility.Collapsed;
                                    item.Tag = struc;
                                    item.Expanded += Nodeitem_Expanded;
                                    // A hidden placeholder child makes the node expandable before
                                    // its children are known; AddChildNode recognises an unloaded
                                    // node by this single invisible item.
                                    if (arrtable["HaveChild"].ToString() == "1")
                                    {
                                        ucTreeViewItem childitem = new ucTreeViewItem();
                                        childitem.Visibility = Visibility.Collapsed;
                                        item.Items.Add(childitem);
                                    }
                                    titleitem.Items.Add(item);
                                }
                            }
                            // Only types 1 to 3 have a target tree in this branch. The root has no
                            // Expanded handler, so expanding it here just shows the first level
                            // without another fetch.
                            switch (type)
                            {
                                case 1:

                                    treeParts.Items.Add(titleitem);
                                    (treeParts.Items[0] as ucTreeViewItem).IsExpanded = true;
                                    break;
                                case 2:

                                    treeMain.Items.Add(titleitem);
                                    (treeMain.Items[0] as ucTreeViewItem).IsExpanded = true;
                                    break;
                                case 3:

                                    treeOutSource.Items.Add(titleitem);
                                    (treeOutSource.Items[0] as ucTreeViewItem).IsExpanded = true;
                                    break;
                            }
                        }));
                        // The loaded flag is set only after the tree was built, so an exception
                        // leaves it false and tabcontrol_SelectionChanged calls LoadTree again on
                        // the next visit to the tab.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (type == 1)
                            { IsLoadParts = true; }
                            if (type == 2)
                            { IsLoadMain = true; }
                            if (type == 3)
                            { IsLoadOutSource = true; }
                        }));
                    }
                    else//加载专用件
                    {
                        Dictionary<string, string> dicpara = new Dictionary<string, string>();
                        // The special-part service is asked for pid 1 at the top level, whatever
                        // type was passed.
                        dicpara.Add("pid", "1");
                        //接口
                        Dictionary<string, object> dicdata = WebAPI.Get( InterfaceUrl.IOnlineLibraryZY, dicpara).GetList();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ucTreeViewItem titleitem = new ucTreeViewItem();
                            TreeNodeStruct titlestruct = new TreeNodeStruct("4", "", "", "");
                            //添加标题
                            titleitem.IconVisibility = Visibility.Collapsed;
                            titleitem.Header = "所有分类";
                            titleitem.Tag = titlestruct;
                            if (dicdata["State"].ToString() == "1")
                            {
                                ArrayList arrdata = (ArrayList)dicdata["Rows"];
                                for (int i = 0; i < arrdata.Count; i++)
                                {
                                    Dictionary<string, object> arrtable = (Dictionary<string, object>)arrdata[i];
                                    // Special-part rows use IndID, IndName and IndPath, and the
                                    // type is "4". That type routes later expansions to
                                    // IOnlineLibraryZY and URLs to the qt=701 form.
                                    TreeNodeStruct struc = new TreeNodeStruct("4", arrtable["IndID"].ToString(), arrtable["IndName"].ToString(), arrtable["IndPath"].ToString());
                                    ucTreeViewItem item = new ucTreeViewItem();
                                    item.Header = struc.PName;

                                    item.IconVisibility = Visibility.Collapsed;
                                    item.Tag = struc;
                                    item.Expanded += Nodeitem_Expanded;
                                    if (arrtable["HaveChild"].ToString() == "1")
                                    {
                                        ucTreeViewItem childitem = new ucTreeViewItem();
                                        childitem.Visibility = Visibility.Collapsed;
                                        item.Items.Add(childitem);
                                    }
                                    titleitem.Items.Add(item);
                                }
                            }
                            treeSpecial.Items.Add(titleitem);
                            (treeSpecial.Items[0] as ucTreeViewItem).IsExpanded = true;
                        }));
                        // Set on the worker thread after the Invoke above has returned, so it too
                        // is skipped if building the nodes threw.
                        IsLoadSpecial = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the web call or in building nodes, such as a missing key or a
                    // failed cast inside Invoke, is rethrown to this worker and reported as one
                    // generic error.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Galrarix.MessageBoxEx.Show("加载数据异常,请尝试重新打开", "在线库", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }));
                }
                finally
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        wait.CloseWait();
                    }));
                }
            });
        }

        /// <summary>
        /// Attached to every non-root node, so the first expansion at any level fetches the level
        /// below it.
        /// </summary>
        private void Nodeitem_Expanded(object sender, RoutedEventArgs e)
        {
            //加载子节点
            ucTreeViewItem item = (ucTreeViewItem)sender;
            AddChildNode(item);
        }

        /// <summary>
        /// Fetches one node's children with its ID as pid and appends them in the order the server
        /// returns them. The guard below only fetches a node whose sole item is the hidden
        /// placeholder. Once children are added, the count exceeds one and later expansions do
        /// nothing. If the server returns no rows, the placeholder stays alone and the next
        /// expansion queries again. The placeholder is kept, hidden, beside the real children.
        /// </summary>
        private void AddChildNode(object objitem)
        {
            try
            {
                ucTreeViewItem item = (ucTreeViewItem)objitem;
                TreeNodeStruct nodestruct = (TreeNodeStruct)item.Tag;
                Dictionary<string, string> dicpara = new Dictionary<string, string>();
                dicpara.Add("pid", nodestruct.ID);
                if (item.Items.Count == 1 && ((ucTreeViewItem)item.Items[0]).IsVisible == false)
                {
                    // The web call runs on a worker thread, and each row is added through its own
                    // Dispatcher.Invoke, so children appear one at a time.
                    Task task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            //非专用件加载
                            if (Galrarix.MdConvert.ToInt32(nodestruct.Type, 0) < 4)
                            {
                                Dictionary<string, object> dicdata = WebAPI.Get(InterfaceUrl.IOnlineLibraryType, dicpara).GetList();
                                if (dicdata["State"].ToString() == "1")
                                {
                                    ArrayList arrdata = (ArrayList)dicdata["Rows"];
                                    for (int i = 0; i < arrdata.Count; i++)
                                    {
                                        Dictionary<string, object> arrtable = (Dictionary<string, object>)arrdata[i];
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            // Children inherit nodestruct.Type, so a whole subtree
                                            // stays on one service and one URL form.
                                            TreeNodeStruct struc = new TreeNodeStruct(nodestruct.Type, arrtable["CID"].ToString(), arrtable["CName"].ToString(), arrtable["CPath"].ToString());
                                            ucTreeViewItem childitem = new ucTreeViewItem();
                                            childitem.Header = struc.PName;
                                            childitem.IconVisibility = Visibility.Collapsed;
                                            childitem.Tag = struc;
                                            childitem.Expanded += Nodeitem_Expanded;
                                            if (arrtable["HaveChild"].ToString() == "1")
                                            {
                                                // This is the same hidden placeholder as in
                                                // LoadTree, so the new child can itself be expanded
                                                // and fetched.
                                                ucTreeViewItem parentitem = new ucTreeViewItem();
                                                parentitem.Visibility = Visibility.Collapsed;
                                                childitem.Items.Add(parentitem);
                                            }
                                            item.Items.Add(childitem);
                                        }));
                                    }
                                }
                            }
                            else//专用件加载
                            {
                                Dictionary<string, object> dicdata = WebAPI.Get( InterfaceUrl.IOnlineLibraryZY, dicpara).GetList();
                                if (dicdata["State"].ToString() == "1")
                                {
                                    ArrayList arrdata = (ArrayList)dicdata["Rows"];
                                    for (int i = 0; i < arrdata.Count; i++)
                                    {
                                        Dictionary<string, object> arrtable = (Dictionary<string, object>)arrdata[i];
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            TreeNodeStruct struc = new TreeNodeStruct(nodestruct.Type, arrtable["IndID"].ToString(), arrtable["IndName"].ToString(), arrtable["IndPath"].ToString());
                                            ucTreeViewItem childitem = new ucTreeViewItem();
                                            childitem.Header = struc.PName;
                                            childitem.IconVisibility = Visibility.Collapsed;
                                            childitem.Tag = struc;
                                            childitem.Expanded += Nodeitem_Expanded;
                                            if (arrtable["HaveChild"].ToString() == "1")
                                            {
                                                ucTreeViewItem parentitem = new ucTreeViewItem();
                                                parentitem.Visibility = Visibility.Collapsed;
                                                childitem.Items.Add(parentitem);
                                            }
                                            item.Items.Add(childitem);
                                        }));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBoxEx.Show("加载数据异常,请尝试重新打开", "在线库");
                            }));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Covers failures before the task starts, such as a Tag that is not a
                // TreeNodeStruct; failures inside the task are caught there instead.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show("加载数据异常,请尝试重新打开", "在线库");
                }));
            }

        }
        #endregion
        #region 控件事件
        /// <summary>
        /// Copies the screen area under the window into a bitmap and saves it where the user
        /// chooses. Position and size are in device-independent units, so they go through the
        /// TransformToDevice matrix; e.g. at 150% scaling M11 is 1.5, and an 800-unit-wide window
        /// is captured as 1200 pixels.
        /// </summary>
        private void btnCutImage_Click(object sender, RoutedEventArgs e)
        {
            //实例化一个和窗体一样大的bitmap
            Point point = new Point(this.Left, this.Top);
            // A maximized window is taken to start at the screen origin rather than at Left/Top.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                point = new Point(0, 0);
            }
            Matrix todevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            point = todevice.Transform(point);
            System.Drawing.Point windposition = new System.Drawing.Point((int)point.X, (int)point.Y);
            // The window position and ActualWidth/ActualHeight are in device-independent units and
            // are converted to screen pixels for the capture.
            int pixwidth = (int)(this.ActualWidth * todevice.M11);
            int pixheight = (int)(this.ActualHeight * todevice.M22);
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(pixwidth, pixheight);
            //实例化一个画布
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            g.CopyFromScreen(windposition, new System.Drawing.Point(0, 0), new System.Drawing.Size(pixwidth, pixheight));
            g.Dispose();

            // Fractions of a second in the timestamp make default names from successive captures
            // differ.
            string picname = "md" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".jpg";
            System.Windows.Forms.SaveFileDialog Dialog = new System.Windows.Forms.SaveFileDialog();
            Dialog.FileName = picname;
            Dialog.Title = "保存简图";
            Dialog.Filter = "(图片文件)*.jpg;*.png|*.jpg;*.png";
            // Cancelling the dialog skips saving and opening the image.
            if (Dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filename = Dialog.FileName;
                bmp.Save(filename);
                ShowPic(filename);
                bmp.Dispose();
            }
        }

        //调用图片查看器
        public void ShowPic(string pic)
        {
            // With UseShellExecute the shell opens the image file with the program associated with
            // its extension, and the Arguments string is passed to that program.
            Process pro = new Process();
            pro.StartInfo.FileName = pic;
            pro.StartInfo.Arguments = "rundll32.exe C://WINDOWS//system32//shimgvw.dll,ImageView_Fullscreen";
            pro.StartInfo.UseShellExecute = true;
            pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pro.Start();
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Reloads whatever URL wb1 reports as current, including any marker or shop parameters
            // it carries.
            wb1.Navigate(wb1.NavigateUrl);
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Shared by the tab trees: selecting a node navigates at once, using the current
            // search text as a filter if there is any.
            ucTreeViewItem item = (ucTreeViewItem)((TreeView)sender).SelectedItem;
            OpenUrl(item);
        }

        private void OpenUrl(ucTreeViewItem item)
        {
            // With an ID, the category form is used (qt=601 below type 4, qt=701 for special
            // parts) and the text goes in qin. Without an ID (the root), the type-wide qt=700 form
            // is used with the text in q. E.g. type 2, ID 15 and text bolt give
            // search/?qt=601:15&qin=bolt&from=sjb.webbrowser, plus &app=shop in shop mode. The
            // text is inserted as typed, after trimming.
            TreeNodeStruct struc = item.Tag as TreeNodeStruct;
            string strurl = "";
            if (struc != null)
            {
                if (MdConvert.ToInt32(struc.Type, 0) < 4)
                {
                    if (struc.ID != "")
                    {
                        if (MdConvert.ToString(txtSearch.Text.Trim(), "") == "")
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=601:" + struc.ID + "&from=sjb.webbrowser";
                        }
                        else
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=601:" + struc.ID + "&qin=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                        }
                    }
                    else
                    {
                        if (MdConvert.ToString(txtSearch.Text.Trim(), "") == "")
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:" + struc.Type + "&from=sjb.webbrowser";
                        }
                        else
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:" + struc.Type + "&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                        }
                    }
                    if (DestinationUrlType == 1)
                    { strurl += "&app=shop"; }
                }
                else
                {
                    if (struc.ID != "")
                    {
                        if (MdConvert.ToString(txtSearch.Text.Trim(), "") == "")
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=701:" + struc.ID + "&from=sjb.webbrowser";
                        }
                        else
                        {
                            strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=701:" + struc.ID + "&qin=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                        }
                    }
                    else
                    {
                        // The special-part root always gets q=, which is empty when the search box
                        // is empty.
                        strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:4&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                    }
                    if (DestinationUrlType == 1)
                    { strurl += "&app=shop"; }
                }
            }
            wb1.Navigate(strurl);
        }

        private void txtsearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }
        /// <summary>
        /// Searches within the current tab. Tab index 0 to 3 maps to type 1 to 4, and the selected
        /// node of that tab's tree, if any, narrows the query. Unlike OpenUrl, it needs search text
        /// and always sends it; an empty or whitespace box returns before any navigation.
        /// </summary>
        private void Search()
        {
            int type = 0;
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            { return; }
            //tab下标
            int index = tabcontrol.SelectedIndex;
            ucTreeViewItem item = null;
            switch (index)
            {
                case 0:
                    type = 1;
                    if (treeParts.SelectedItem != null)
                    {
                        item = (ucTreeViewItem)treeParts.SelectedItem;
                    }
                    break;
                case 1:
                    type = 2;
                    if (treeMain.SelectedItem != null)
                    {
                        item = (ucTreeViewItem)treeMain.SelectedItem;
                    }
                    break;
                case 2:
                    type = 3;
                    if (treeOutSource.SelectedItem != null)
                    {
                        item = (ucTreeViewItem)treeOutSource.SelectedItem;
                    }
                    break;
                case 3:
                    type = 4;
                    if (treeSpecial.SelectedItem != null)
                    {
                        item = (ucTreeViewItem)treeSpecial.SelectedItem;
                    }
                    break;
            }
            TreeNodeStruct struc = null;
            if (item != null)
            {
                struc = (TreeNodeStruct)item.Tag;
            }
            string strurl = "";
            // Uses the same URL forms as OpenUrl; e.g. tab 3 with no selection and text bolt gives
            // search/?qt=700:4&q=bolt&from=sjb.webbrowser.
            if (type < 4)
            {
                if (struc != null)
                {
                    if (struc.ID != "")
                    {
                        strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=601:" + struc.ID + "&qin=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                    }
                    else
                    {
                        strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:" + type + "&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                    }
                }
                else
                {
                    strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:" + type + "&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                }
                if (DestinationUrlType == 1)
                { strurl += "&app=shop"; }
            }
            else
            {
                if (struc != null)
                {
                    if (struc.ID != "")
                    {
                        strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=701:" + struc.ID + "&qin=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                    }
                    else
                    {
                        strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:4&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";
                    }
                }
                else
                {
                    strurl = Galrarix.AppUtility.MdHttpServer() + "search/?qt=700:4&q=" + txtSearch.Text.Trim() + "&from=sjb.webbrowser";

                }
                if (DestinationUrlType == 1)
                { strurl += "&app=shop"; }
            }
            wb1.Navigate(strurl);
            
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Search button inside the text box; it does the same as pressing Enter.
        /// </summary>
        private void txtsearch_RightImageButtonClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        /// <summary>
        /// Loads each tab's tree only until one load succeeds. LoadTree sets the flags after the
        /// nodes are added, so a failed load is tried again when the tab is next selected.
        /// </summary>
        private void tabcontrol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //加载类型库
            int index = tabcontrol.SelectedIndex;
            switch (index)
            {
                case 0:
                    if (IsLoadParts == false)
                    { LoadTree(1); }
                    break;
                case 1:
                    if (IsLoadMain == false)
                    { LoadTree(2); }
                    break;
                case 2:
                    if (IsLoadOutSource == false)
                    { LoadTree(3); }
                    break;
                case 3:
                    if (IsLoadSpecial == false)
                    { LoadTree(4); }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Switches between all results (index 0) and shop results (index 1), navigating again when
        /// the current URL's mode differs and storing the mode for later URLs. The null check
        /// covers the event running during InitializeComponent, before wb1 is assigned.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (wb1 == null)
            { return; }
            ComboBox combox = sender as ComboBox;
            string url = wb1.NavigateUrl;
            // Appends the marker with '&' whether or not the URL already has a query.
            if (url.IndexOf("from=sjb.webbrowser") == -1)
            { url += "&from=sjb.webbrowser"; }
            switch (combox.SelectedIndex)
            {
                case 0://all
                    if (url.IndexOf("app=shop") != -1)
                    {
                        // Rebuilds the query without app=shop: the part after '?' is split on '&',
                        // every other pair is joined back onto the server's search path, and the
                        // trailing '&' is cut. E.g. qt=700:1&app=shop&from=sjb.webbrowser becomes
                        // search/?qt=700:1&from=sjb.webbrowser.
                        string[] arrurl = url.Substring(url.IndexOf('?') + 1).Split('&');
                        url = Galrarix.AppUtility.MdHttpServer() + "search/?";
                        for (int i = 0; i < arrurl.Length; i++)
                        {
                            if (arrurl[i] != "app=shop")
                            {
                                url = url + arrurl[i] + "&";
                            }
                        }
                        url = url.Substring(0, url.Length - 1);
                        wb1.Navigate(url);

                    }
                    // The mode is stored in a field, so later URLs built by OpenUrl and
                    // Search keep it.
                    DestinationUrlType = 0;
                    break;
                case 1://shop
                    // Tests for shop anywhere in the URL, not only the app=shop pair; if it is
                    // found, no navigation happens, but the mode still switches to 1.
                    if (url.IndexOf("shop") == -1)
                    {
                        string shop_url = url + "&app=shop";
                        wb1.Navigate(shop_url);
                    }
                    DestinationUrlType = 1;
                    break;
            }
        }

        /// <summary>
        /// Clicking this border runs the same search as pressing Enter.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Search();
        }
    }
}
