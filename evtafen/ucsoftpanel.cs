/*
 * Lists plugins as ucPluginListItem rows under category tabs, giving each row an Install, Update,
 * Start or Stop button state. On load, a panel tagged with a category builds tabs from the
 * matching CPath entries, and checking the first tab starts loading; the root and search panels
 * load at once. BuildData clears the rows, takes the category path from the checked tab and calls
 * the online, started or stopped loader according to ViewType. Each loader queries off the UI
 * thread and routes control changes through the Dispatcher. ResetPage, the paging buttons and the
 * loaders share CurrentPage, PageCount, TotalCount and TotalPage.
 */
using Galrarix.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Galrarix.B.Properties;
using System.Threading;
using System.Threading.Tasks;
using Galrarix.Data;

namespace Galrarix.B
{
    public enum PluginActionType
    {
        Install,
        Update,
        DownLoad,
        Uninstall,
        FullUpdate
    }
    /// <summary>
    /// ucSoftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ucSoftPanel : UserControl
    {
        /// <summary>
        /// Owning window; every loader calls its ShowWait and later closes its wait dialog, so it
        /// must be assigned before BuildData runs.
        /// </summary>
        public frmPluginMain mainWin { get; set; }
        /// <summary>
        /// 当前展示的页数
        /// </summary>
        private int CurrentPage = 1;
        /// <summary>
        /// 一页展示的个数
        /// </summary>
        private int PageCount = 20;

        /// <summary>
        /// Root category key: a panel whose Tag equals it builds no category tabs, BuildData uses
        /// it when no tab is checked, and the started and stopped loaders then add no CPath filter.
        /// </summary>
        private const string PluginMainKey = "2090_2219";

        #region Property
        /// <summary>
        /// 软件搜索关键字
        /// </summary>
        public string searchKey = "";
        /// <summary>
        /// 总数量
        /// </summary>
        private int TotalCount = 0;
        /// <summary>
        /// 总页数
        /// </summary>
        private int TotalPage = 0;
        #endregion


        /// <summary>
        /// Category list handed in by the constructor; UserControl_Loaded replaces it with the
        /// entries matching this panel's Tag, and those entries become the tabs.
        /// </summary>
        private List<PluginClass> pluginclass;
        public ucSoftPanel(List<PluginClass> pluginclass)
        {
            this.pluginclass = pluginclass;
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the online view sets TotalCount from a server total; the started and stopped
            // views collapse PanelTotal.
            switch (ViewType)
            {
                case PluginViewType.AllPlugin:
                    PanelTotal.Visibility = System.Windows.Visibility.Visible;
                    break;
                case PluginViewType.StartPlugin:
                case PluginViewType.StopPlugin:
                    PanelTotal.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    break;
            }

            // Tabs are rebuilt on each load, so a reloaded panel keeps no tabs from a previous
            // load.
            NavMenu.Children.Clear();

            // Tag must be non-null. A category Tag produces tabs and leaves loading to the first
            // tab's Checked event; the root key or "Search" loads immediately with no tabs, so
            // BuildData falls back to the root key.
            if (this.Tag.ToString() != PluginMainKey && this.Tag.ToString() != "Search")
            {

                // Reads the current pluginclass field, so once the result is stored here a later
                // load would search only this subset.
                pluginclass = GetChildrenFromCPath(this.Tag.ToString());

                foreach (var item in pluginclass)
                {
                    // Each tab carries its CPath in Tag, which BuildData reads back as the
                    // category path for the query.
                    ScrollPanelTabItem spt = new ScrollPanelTabItem();
                    spt.Tag = item.CPath;
                    spt.Content = item.CName;
                    spt.Width = 90;
                    spt.Height = 35;
                    spt.Click += NavMenu_Click;
                    spt.Checked += NavMenu_Checked;
                    NavMenu.Children.Add(spt);
                }

                // Setting IsChecked on the first tab raises Checked, which runs NavMenu_Checked
                // and with it the first BuildData; the tab is also labelled with (全部).
                var sp = NavMenu.Children[0] as ScrollPanelTabItem;
                if (sp != null)
                {
                    sp.Content = sp.Content + "(全部)";
                    sp.IsChecked = true;
                }
            }
            else
            {
                BuildData();
            }
        }

        private void NavMenu_Checked(object sender, RoutedEventArgs e)
        {
            // Switching category starts again from page one, so a page index from the previous
            // category is not carried into the new query.
            CurrentPage = 1;
            TotalCount = 0;
            TotalPage = 1;
            if (sender is ScrollPanelTabItem)
            {
                BuildData();
            }
        }

        private void NavMenu_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 插件类型节点
        /// </summary>
        public enum PluginViewType
        {
            /// <summary>
            /// 在线插件
            /// </summary>
            AllPlugin,
            /// <summary>
            /// 已安装
            /// </summary>
            StartPlugin,
            /// <summary>
            /// 未安装
            /// </summary>
            StopPlugin
        }

        /// <summary>
        /// Decides PanelTotal visibility on load and which loader BuildData calls, so it has to be
        /// set before the control loads.
        /// </summary>
        public PluginViewType ViewType { get; set; }


        /// <summary>
        /// 获取子级CPath
        /// </summary>
        /// <param name="CPath"></param>
        /// <returns></returns>
        private List<PluginClass> GetChildrenFromCPath(string CPath)
        {
            // Keeps every entry whose CPath contains the given text, including the entry whose
            // CPath equals it.
            List<PluginClass> result = new List<PluginClass>();
            foreach (var item in pluginclass)
            {
                // Contains is a substring test: with CPath "01", entries "01", "0101" and "1001"
                // all match. Every item's CPath must be non-null.
                if (item.CPath.Contains(CPath))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// 最后一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the TotalPage computed by the most recent ResetPage.
            CurrentPage = TotalPage;
            BuildData();
        }

        /// <summary>
        /// 重新计算分页
        /// </summary>
        private void ResetPage()
        {
            //当前总记录总数
            ToolTotal.Content = TotalCount;
            // The count is divided as decimal and rounded up rather than truncated: 45 items at 20
            // per page gives 2.25, which becomes 3 pages; 0 items gives 0 pages.
            TotalPage = (int)Math.Ceiling(TotalCount / decimal.Parse(("" + PageCount)));//总页数
            // Zero or one page hides the whole navigation bar.
            if (TotalPage <= 1)
            {
                NavPage.Visibility = Visibility.Collapsed;
            }
            else
            {
                NavPage.Visibility = Visibility.Visible;
            }
            //如果可以 点第一页和上一页
            if (CurrentPage + 1 > 2)
            {
                // CurrentPage + 1 > 2 is the same as CurrentPage > 1, so first and previous are
                // enabled from page two on.
                btnFirst.IsEnabled = true;
                btnPrev.IsEnabled = true;
            }
            else
            {
                btnFirst.IsEnabled = false;
                btnPrev.IsEnabled = false;
            }
            //计算是否最后有下一页按钮
            if (CurrentPage == TotalPage)
            {
                // On the last page next and last are disabled; with 0 pages CurrentPage 1 never
                // equals TotalPage, so they stay enabled while NavPage is hidden.
                btnNext.IsEnabled = false;
                btnLast.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
                btnLast.IsEnabled = true;
            }

            // Shows current page over total followed by the page label, for example "2/3 页".
            lbPageNav.Content = string.Format("{0}/{1} 页", CurrentPage, TotalPage);
        }


        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Clamped after incrementing: on page 3 of 3 it becomes 4, is set back to 3, and the
            // same page is reloaded.
            CurrentPage++;
            if (CurrentPage > TotalPage)
            {
                CurrentPage = Convert.ToInt32(TotalPage);
            }
            BuildData();
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Clamped to 1, so previous on page one reloads page one.
            CurrentPage--;
            if (CurrentPage <= 0)
            {
                CurrentPage = 1;
            }
            BuildData();
        }

        /// <summary>
        /// 第一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            CurrentPage = 1;
            BuildData();
        }

        #region 加载几种数据
        /// <summary>
        /// 查询所有 - 用在线时使用
        /// </summary>
        private void BuildDataInLine(string Cpath)
        {

            // Runs on a new thread; every access to controls and mainWin goes through
            // Dispatcher.Invoke because WPF objects belong to the UI thread.
            new Thread(() =>
            {
                try
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        mainWin.ShowWait("正在加载数据");
                    }));
                    // Paging is done by the server: only this loader sends CurrentPage, PageCount
                    // and searchKey to the query, with Cpath selecting the category.
                    PlugInPageReturnObj psm = Plugin.GetPluginObjByClass(CurrentPage, PageCount, searchKey, Cpath, "1");
                    // These two lists become the second and third arguments of
                    // SetOnLinePluginBtnStyle, which uses them to choose each row's button.
                    var downlist = PluginDown.GetDownList();
                    var localPluginAll = Galrarix.B.DB.Plugin.GetSortAllPlugin(true);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Rows are added before SetNoVisible runs so it sees the final child
                        // count.
                        SetOnLinePluginBtnStyle(psm.PuginList, downlist, localPluginAll);
                        // TotoalCount is the total across all pages, not the size of this page,
                        // and drives TotalPage in ResetPage.
                        TotalCount = (int)psm.TotoalCount;
                        ResetPage();
                        SetNoVisible();
                    }));
                }
                catch (Exception e)
                {
                    return;
                }
                finally
                {
                    // Runs after a caught failure as well, so the wait dialog opened at the start
                    // is closed either way.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        mainWin.wait.Close();
                    }));
                }
            }).Start();

        }

        /// <summary>
        /// 查询出已经安装 在线状态为1的
        /// </summary>
        private void BuildDataStart(string Cpath = "")
        {

            // Started on a Task by BuildData, so the queries run off the UI thread and each
            // control change goes through the Dispatcher.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    mainWin.ShowWait("正在加载数据");
                }));

                // Update check results, matched to plugins by SoftKey equal to the plugin GUID.
                var checklist = Plugin.CheckPluginUpdate();
                List<SearchParameter> searchlist = new List<SearchParameter>();
                // The trailing % makes the Like search a prefix match on CPath; the root key and
                // an empty path add no filter.
                if (!string.IsNullOrEmpty(Cpath) && Cpath != PluginMainKey)
                {
                    searchlist.Add(new SearchParameter("CPath", Cpath + "%", OperateChar.Like));
                }

                //获取已经安装的插件
                var downplugin = PluginDown.GetDownList();

                //先获取所有的 插件
                var startPlugins = Plugin.GetSearch(searchlist, "");
                if (startPlugins != null)
                {
                    foreach (var item in startPlugins)
                    {

                        // Plugins for which Plugin.IsFixed is true are left out of this view, as
                        // are those whose Name does not contain searchKey; an empty key matches
                        // every name because IndexOf of an empty string is 0.
                        if (!Plugin.IsFixed(item.GUID) && item.Name.IndexOf(searchKey) > -1)
                        {
                            ItemDataSource model = new ItemDataSource();

                            var itemcheck = checklist.Find(x => x.SoftKey == item.GUID);

                            if (itemcheck != null)
                            {
                                // When an update exists the row shows the newer server record
                                // fetched by the check's ID instead of the local one.
                                if (itemcheck.IsUpdate)
                                {
                                    var linePlugin = Plugin.GetNewPluginInfo(itemcheck.ID);

                                    model.Plugin = linePlugin;
                                    model.PluginBtnStyle = BtnViewStyle.Update;
                                }
                                else
                                {
                                    //存在
                                    if (downplugin != null && downplugin.Count > 0)
                                    {
                                        //存在
                                        if (downplugin.Find(x => x.GUID == item.GUID) != null)
                                        {
                                            // Without an update, the downloaded record with the
                                            // same GUID is preferred, falling back to the search
                                            // result.
                                            model.Plugin = downplugin.Find(x => x.GUID == item.GUID);
                                        }
                                        else
                                        {
                                            model.Plugin = item;
                                        }
                                    }
                                    else
                                    {
                                        model.Plugin = item;
                                    }
                                    // Rows in this view that have no update offer Stop.
                                    model.PluginBtnStyle = BtnViewStyle.Stop;
                                }

                            }
                            else
                            {
                                model.Plugin = item;
                                model.PluginBtnStyle = BtnViewStyle.Stop;
                            }

                            model.IsExistsOnServer = true;

                            // Each row is built on the UI thread one at a time, so rows appear as
                            // they are processed.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                ucPluginListItem pluginItem = new ucPluginListItem(model);
                                pluginItem.PanelParent = this;
                                AllList.Children.Add(pluginItem);
                            }));

                        }
                    }
                }

                // TotalCount is not set in this loader, so ResetPage uses the value left by
                // NavMenu_Checked or an earlier load.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetNoVisible();
                    ResetPage();
                }));
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    mainWin.wait.Close();
                }));
            }

        }

        /// <summary>
        /// 查询本地没有启动的
        /// </summary>
        private void BuildDataStop(string Cpath = "")
        {

            // Starts from the downloaded list instead of the search result and keeps only plugins
            // absent from Plugin.GetSearch.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    mainWin.ShowWait("正在加载数据");
                }));

                var checklist = Plugin.CheckPluginUpdate();
                List<SearchParameter> searchlist = new List<SearchParameter>();
                if (!string.IsNullOrEmpty(Cpath) && Cpath != PluginMainKey)
                {
                    searchlist.Add(new SearchParameter("CPath", Cpath + "%", OperateChar.Like));
                }

                //先查安装在本机上的插件
                var plist = Galrarix.B.PluginDown.GetDownList(searchlist);

                //安装插件 开启的 
                var plist2 = Plugin.GetSearch(searchlist, "");

                // A null downloaded list adds no rows, and SetNoVisible then shows the empty
                // notice.
                if (plist != null)
                {
                    foreach (var item in plist)
                    {
                        // A null search result counts as nothing matching, so every downloaded
                        // plugin passes this test.
                        if ((plist2 == null) || (plist2.Find(x => x.GUID == item.GUID) == null))
                        {
                            if (item.Name.IndexOf(searchKey) > -1)
                            {
                                ItemDataSource model = new ItemDataSource();

                                var itemcheck = checklist.Find(x => x.SoftKey == item.GUID);

                                if (itemcheck != null)
                                {
                                    // An available update takes precedence over Start, as in
                                    // BuildDataStart.
                                    if (itemcheck.IsUpdate)
                                    {
                                        var linePlugin = Plugin.GetNewPluginInfo(itemcheck.ID);

                                        model.Plugin = linePlugin;
                                        model.PluginBtnStyle = BtnViewStyle.Update;
                                    }
                                    else
                                    {
                                        model.Plugin = item;
                                        // Without an update the row offers Start.
                                        model.PluginBtnStyle = BtnViewStyle.Start;
                                    }

                                }
                                else
                                {
                                    model.Plugin = item;
                                    model.PluginBtnStyle = BtnViewStyle.Start;
                                }

                                model.IsExistsOnServer = true;

                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    ucPluginListItem pluginItem = new ucPluginListItem(model);
                                    pluginItem.PanelParent = this;
                                    AllList.Children.Add(pluginItem);
                                }));

                            }
                        }
                    }
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetNoVisible();
                    ResetPage();
                }));
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    mainWin.wait.Close();
                }));
            }

        }

        /// <summary>
        /// 查询出已经安装的
        /// </summary>
        private void BuildDataLocal()
        {
            // Runs synchronously and adds to AllList directly, so it must be called on the UI
            // thread; it opens no wait dialog.
            var downlist = PluginDown.GetDownList();
            var localPluginAll = Galrarix.B.DB.Plugin.GetSortAllPlugin(true);
            // A null or empty list adds nothing and goes straight to the empty notice and paging.
            if (downlist != null && downlist.Count > 0)
            {
                foreach (var item in downlist)
                {
                    ItemDataSource model = new ItemDataSource();
                    model.Plugin = item;
                    // Presence in the GetSortAllPlugin result, matched by GUID, chooses between
                    // Stop and Start.
                    if (localPluginAll.Find(x => x.GUID == item.GUID) != null)
                    {
                        model.PluginBtnStyle = BtnViewStyle.Stop;
                    }
                    else
                    {
                        model.PluginBtnStyle = BtnViewStyle.Start;
                    }
                    model.IsExistsOnServer = true;

                    ucPluginListItem pluginItem = new ucPluginListItem(model);
                    pluginItem.PanelParent = this;
                    AllList.Children.Add(pluginItem);
                }
            }

            SetNoVisible();
            ResetPage();
        }

        #endregion


        /// <summary>
        /// 设置显示数据
        /// </summary>
        private void SetNoVisible()
        {
            // With no rows the no-data notice is added once and centred; the scan stops a second
            // notice on repeated empty loads.
            if (AllList.Children.Count == 0)
            {
                bool bo = false;
                for (int i = 0; i < panelCenter.Children.Count; i++)
                {
                    if (panelCenter.Children[i] is ucNoData)
                    {
                        bo = true;
                    }
                }
                if (!bo)
                {
                    ucNoData model = new ucNoData("暂无相关插件！");
                    panelCenter.VerticalAlignment = VerticalAlignment.Center;
                    model.Margin = new Thickness(0, 0, 0, 80);
                    panelCenter.Children.Add(model);
                }
            }
            else
            {
                // With rows present any notice is removed and the panel goes back to top
                // alignment.
                for (int i = 0; i < panelCenter.Children.Count; i++)
                {
                    if (panelCenter.Children[i] is ucNoData)
                    {
                        panelCenter.Children.Remove(panelCenter.Children[i]);
                    }

                }
                panelCenter.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// 设置显示的btn形式
        /// </summary>
        /// <param name="linePluginObj"></param>
        /// <param name="localAllPluginObj">本机存在的插件</param>
        /// <param name="pluginStartList"></param>
        private void SetOnLinePluginBtnStyle(List<PluginObj> linePluginObj, List<PluginObj> localAllPluginObj, List<PluginObj> pluginStartList)
        {
            // Called with the downloaded list as the second argument and the GetSortAllPlugin
            // result as the third. A plugin absent from the second list gets Install, a newer
            // server version gets Update, and otherwise presence in the third list gives Stop and
            // absence gives Start.
            foreach (PluginObj obj in linePluginObj)
            {
                ItemDataSource idm = new ItemDataSource();
                idm.Plugin = obj;
                //没下载
                if (localAllPluginObj.Count == 0)
                {
                    // An empty second list means nothing is downloaded, so every row offers
                    // Install.
                    idm.PluginBtnStyle = BtnViewStyle.Install;
                }
                else
                {
                    //存在
                    PluginObj localPlugObj = localAllPluginObj.Find(x => x.GUID == obj.GUID);
                    if (localPlugObj == null)
                    {
                        idm.PluginBtnStyle = BtnViewStyle.Install;
                    }
                    else
                    {
                        //判断版本
                        Version linePluginVersion = new Version(obj.Version);
                        // System.Version compares numerically by component, so server "1.10.0" is
                        // newer than local "1.9.2". A local version that converts to an empty
                        // string counts as 1.0.0, and a malformed version string makes the
                        // constructor throw.
                        Version localPluginMinVersion = new Version(MdConvert.ToString(localPlugObj.Version, "") == "" ? "1.0.0" : localPlugObj.Version);
                        if (linePluginVersion > localPluginMinVersion)
                        {
                            idm.PluginBtnStyle = BtnViewStyle.Update;
                        }
                        else
                        {
                            //判断是否存在启动列表
                            if (pluginStartList.Find(x => x.GUID == obj.GUID) != null)
                            {
                                idm.PluginBtnStyle = BtnViewStyle.Stop;
                            }
                            else
                            {
                                idm.PluginBtnStyle = BtnViewStyle.Start;
                            }
                        }
                    }
                }
                idm.IsExistsOnServer = true;
                ucPluginListItem pluginItem = new ucPluginListItem(idm);
                pluginItem.PanelParent = this;
                AllList.Children.Add(pluginItem);
            }
        }


        public void BuildData()
        {
            // Old rows are cleared on the calling thread before a loader starts, so BuildData must
            // be called on the UI thread.
            AllList.Children.Clear();

            //查询所有安装目录
            string Cpath = null;
            // The checked tab's Tag is the category CPath; with no tabs, as on the root or Search
            // panels, the root key is used.
            var sitem = GetSelectItem();
            if (sitem == null)
            {
                Cpath = PluginMainKey;
            }
            else
            {
                Cpath = sitem.Tag.ToString();
            }

            switch (ViewType)
            {
                case PluginViewType.AllPlugin:
                    BuildDataInLine(Cpath);
                    break;
                case PluginViewType.StartPlugin:
                    // The started and stopped loaders block on their queries and marshal their own
                    // UI work, so they run on a Task; BuildDataInLine starts its own thread.
                    Task.Factory.StartNew(() =>
                    {
                        BuildDataStart(Cpath);
                    });
                    break;
                case PluginViewType.StopPlugin:
                    Task.Factory.StartNew(() =>
                    {
                        BuildDataStop(Cpath);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取当前选中的类别
        /// </summary>
        /// <returns></returns>
        private ScrollPanelTabItem GetSelectItem()
        {
            // Returns the first checked tab, or null when NavMenu is empty or nothing is checked;
            // children that are not tabs are skipped.
            foreach (var item in this.NavMenu.Children)
            {
                var sitem = item as ScrollPanelTabItem;
                if (sitem != null)
                {
                    if (sitem.IsChecked == true)
                    {
                        return sitem;
                    }
                }
            }
            return null;
        }
    }
}
