/*
 * Shows an offline library of products or companies, browsed by category tree, search text and
 * page, with data fetched from .NET Remoting services obtained through RemotingObjFactory.
 * BandOfflineData loads the category groups and binds the tree, then gives the Pagination control
 * a fetch delegate and calls ExecSearcher; Pagination_SourceChanged turns each result list into
 * image buttons, and clicking a button opens a detail window. Two fields are shared by every path:
 * m_LoadDataType chooses between product and company delegates, and m_clsId is the category the
 * default delegates query. BaseWindow_Loaded registers a TCP client channel for the remote calls,
 * and BaseWindow_Closed unregisters it and stops the local service process.
 */
using Galrarix.Wpf.Controls;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// frmOfflineLibrary.xaml 的交互逻辑
    /// </summary>
    public partial class frmOfflineLibrary : OfflineBaseWindows
    {
        /// <summary>
        /// Client channel registered on load; it is set back to null when registration throws, so
        /// the Closed handler only unregisters a channel that was actually registered.
        /// </summary>
        TcpClientChannel tcpChannel;
        /// <summary>
        /// Category ID read by GetProductParts and GetCompList. It stays 0 until BandOfflineData or
        /// a category click sets it, and 1 matches the root node that BindTreeParts adds.
        /// </summary>
        int m_clsId = 0;
        /// <summary>
        /// Chooses whether the list shows products or companies. It is kept in step with the combo
        /// box by ChangeUrl, and every search and load path branches on it.
        /// </summary>
        LoadObjType m_LoadDataType = LoadObjType.Product;

        public frmOfflineLibrary()
        {
            InitializeComponent();
            // Screens 1400 units wide or less get a maximized window; wider ones keep their width
            // and get 90% of the screen height, e.g. 1080 gives 972.
            if (SystemParameters.PrimaryScreenWidth <= 1400)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                this.Height = SystemParameters.PrimaryScreenHeight * 0.9;
            }

        }


        public void BindTreeParts(List<Galrarix.BaseGroup> lstParts)
        {
            // The added group with ID 1 and ParentID 0 serves as the tree root. It is appended to
            // the caller's list, so that list is changed as well.
            BaseGroup _fg = new BaseGroup() { Name = "所有分类", ID = 1, ParentID = 0};
            lstParts.Add(_fg);
            // The first tree item is then selected and expanded. On the first load BandOfflineData
            // subscribes SelectedItemChanged only after this call, so this selection does not
            // start a fetch by itself.
            treeParts.BindSourceByNoFixedParent(lstParts, null);
            (this.treeParts.Items[0] as TreeViewItem).IsSelected = true;
            (this.treeParts.Items[0] as TreeViewItem).IsExpanded = true;
        }

        public void BindTreeMain(List<Galrarix.BaseGroup> lstMain)
        {
        }

        public void BindTreeOutSource(List<Galrarix.BaseGroup> lstOutSource)
        {
        }


        private void treeParts_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Only TreeViewGroup nodes carry a category ID. The new ID is stored in m_clsId
                // before LoadObjLst, because the fetch delegates read the field and not the
                // argument.
                TreeViewGroup tvg = e.NewValue as TreeViewGroup;
                if (tvg != null)
                {
                    int nClsid = tvg.ID;
                    m_clsId = nClsid;
                    LoadObjLst(nClsid);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示",  MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void LoadObjLst(int clsId)
        {
            // The clsId parameter is not read; the chosen delegate takes the category from
            // m_clsId. Paging restarts at page 1 whenever the category or the product/company mode
            // changes.
            if (m_LoadDataType == LoadObjType.Product)
            {
                this.Pagination.CurrentPage = 1;
                this.Pagination.ButtonClickLogicStart = this.GetProductParts;
            }
            else
            {
                this.Pagination.CurrentPage = 1;
                this.Pagination.ButtonClickLogicStart = this.GetCompList;
            }
            this.Pagination.ExecSearcher();
            this.Pagination.SetBtnEnable();
        }

        /// <summary>
        /// Rebuilds the list with one image button per company. The icon is looked up with the
        /// "ComparyObj" key and the item ID as text, and the item is kept in Tag for ImgBtn_Click.
        /// </summary>
        public void BindCompanyList(List<BaseLeaf> lst)
        {
            this.lstProductList.Items.Clear();
            foreach (var item in lst)
            {
                ImageButton button = new ImageButton();
                button.Text = item.ViewName;
                button.IconUrl = RemotingObjFactory.GetObjectImage("ComparyObj", item.ID.ToString(), 0);
                button.Style = this.Resources["ProductListStyle"] as Style;
                button.Tag = item;
                button.Click += new System.Windows.RoutedEventHandler(ImgBtn_Click);
                this.lstProductList.Items.Add(button);
            }
        }

        private void ImgBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                frmCompanyInfo frmCompany = new frmCompanyInfo();
                frmCompany.Show();
                Galrarix.Wpf.Controls.ImageButton btn = (Galrarix.Wpf.Controls.ImageButton)sender;
                if (btn != null)
                {
                    // Only a CompanyObj tag leads to data loading; any other tag returns here
                    // after the info window has already been opened.
                    CompanyObj obj = btn.Tag as CompanyObj;
                    if (obj == null)
                    {
                        return;
                    }
                    frmCompany.LoadData((obj as BaseLeaf).ID.ToString());
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        public void BindProductList(List<BaseLeaf> lst)
        {
            this.lstProductList.Items.Clear();
            foreach (var item in lst)
            {
                Galrarix.Wpf.Controls.ImageButton button = new Galrarix.Wpf.Controls.ImageButton();

                // The direct cast throws for any leaf that is not a ProductObj, and
                // Pagination_SourceChanged reports that exception in a message box.
                ProductObj obj = (ProductObj)item;

                button.Text = item.ViewName;
                button.IconUrl = RemotingObjFactory.GetObjectImage("ProductObj", obj.ID, 0);
                button.Style = this.Resources["ProductListStyle"] as Style;
                this.lstProductList.Items.Add(button);
                button.Tag = obj;
                button.Click += new System.Windows.RoutedEventHandler(ImgBtn_Click1);
                // The context menu is added only when the link type is "0", which btnLocal_Click
                // sets for the local service; MenuItem_Click relies on that menu to remove
                // buttons.
                if (RemotingObjFactory.LinkType == "0")
                {
                    button.ContextMenu = this.CreateContextMenu(button);
                }
            }
        }

        private void ImgBtn_Click1(object sender, RoutedEventArgs e)
        {
            try
            {
                Galrarix.Wpf.Controls.ImageButton btn = sender as Galrarix.Wpf.Controls.ImageButton;
                if (btn == null)
                {
                    return;
                }
                // The product is read from the button Tag set in BindProductList, and its ID is
                // passed to the new info window after the window is shown.
                ProductObj youname = btn.Tag as ProductObj;

                frmProductInfo frmProductIn = new frmProductInfo();
                frmProductIn.Show();
                frmProductIn.LoadData(youname.ID);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

            }
        }

        /// <summary>
        /// Sender and event args are not read, so other handlers call this with nulls. Index 0
        /// means products and 1 means companies; the list is reloaded only when the mode actually
        /// changes, and any other index leaves everything as it is.
        /// </summary>
        private void ChangeUrl(object sender, MouseButtonEventArgs e)
        {
            switch (this.cbx.SelectedIndex)
            {
                case 0:
                    if (m_LoadDataType != LoadObjType.Product)
                    {
                        m_LoadDataType = LoadObjType.Product;
                        LoadObjLst(m_clsId);
                    }
                    break;
                case 1:
                    if (m_LoadDataType != LoadObjType.Company)
                    {
                        m_LoadDataType = LoadObjType.Company;
                        LoadObjLst(m_clsId);
                    }
                    break;
                default:
                    break;
            }
        }
        //重载分页
        /// <summary>
        /// 获取产品
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ncount"></param>
        /// <param name="nTotal"></param>
        /// <returns></returns>
        private List<Galrarix.BaseLeaf> GetProductParts(int page, int ncount, ref int nTotal)
        {
            // Uses the current search text and m_clsId. The remote call fills nTotal through ref,
            // and exceptions go up to the caller.
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ProductRemoting productObj = (Galrarix.B.RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");

            return productObj.GetProductObjByProName(strWords, page, ncount, ref nTotal, m_clsId);
        }

        /// <summary>
        /// 获取厂商
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ncount"></param>
        /// <param name="nTotal"></param>
        /// <returns></returns>
        private List<Galrarix.BaseLeaf> GetCompList(int page, int ncount, ref int nTotal)
        {
            // Unlike GetProductParts, any exception from the company service is swallowed and the
            // empty list made here is returned, which leaves nTotal as passed in.
            List<Galrarix.BaseLeaf> lst = new List<BaseLeaf>();
            string strWords = this.txtsearch.Text;
            try
            {
                Galrarix.B.RemotingModel.ComparyRemoting compObj = (Galrarix.B.RemotingModel.ComparyRemoting)RemotingObjFactory.GetRemotingServiceObj("ComparyRemoting");
                 lst = compObj.GetListCompByCompName(strWords, page, ncount, ref nTotal, m_clsId);
            }
            catch { }
            return lst;
            
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from the ListBox inside the tab. Only the tab
                // control's own change (to a TabItem) is handled here.
                if (e.OriginalSource == this.tabMain)
                {
                    // Only the parts tab maps to a category, taken from the tree's selected node.
                    // Every other tab gives 0, and a reload happens only when that differs from
                    // m_clsId.
                    var item = this.tabMain.SelectedItem as TabItem;
                    int nClsId = 0;
                    switch (item.Name)
                    {
                        case "tabItemParts":
                            nClsId = (this.treeParts.SelectedItem as TreeViewGroup).ID;
                            break;
                        default:
                            break;
                    }

                    if (nClsId != m_clsId)
                    {
                        m_clsId = nClsId;
                        LoadObjLst(m_clsId);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 绑定离线库数据
        /// </summary>
        public override void BandOfflineData()
        {
            // Reads the three category sets under the paths "1", "2" and "3". When all three are
            // empty nothing is bound, but LoadDataFlag is still set.
            Galrarix.B.RemotingModel.PkgClassRemoting pkgClsObj = (Galrarix.B.RemotingModel.PkgClassRemoting)RemotingObjFactory.GetRemotingServiceObj("PkgClassRemoting");
            try
            {
                treeParts.Items.Clear();
                List<Galrarix.BaseGroup> lstParts = pkgClsObj.GetAllChildrenByCPath("1");
                List<Galrarix.BaseGroup> lstMain = pkgClsObj.GetAllChildrenByCPath("2");
                List<Galrarix.BaseGroup> lstOutSource = pkgClsObj.GetAllChildrenByCPath("3");
                if (lstParts.Count == 0 && lstMain.Count == 0 && lstOutSource.Count == 0)
                {
                    LoadDataFlag = true;
                    return;
                }
                if (lstParts.Count > 0)
                {
                    BindTreeParts(lstParts);
                }
                if (lstMain.Count > 0)
                {
                    BindTreeMain(lstMain);
                }
                if (lstOutSource.Count > 0)
                {
                    BindTreeOutSource(lstOutSource);
                }
                // The tree handler is attached here, after BindTreeParts, so the tree's initial
                // selection does not fetch; the explicit ExecSearcher below performs the first
                // load for category 1.
                this.treeParts.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeParts_SelectedItemChanged);
                if (m_LoadDataType == LoadObjType.Product)
                {
                    this.Pagination.ButtonClickLogicStart = this.GetProductParts;
                }
                else
                {
                    this.Pagination.ButtonClickLogicStart = this.GetCompList;
                }
                // Category 1 is the root added by BindTreeParts, so the first page lists all
                // categories.
                m_clsId = 1;
                this.Pagination.ExecSearcher();
                // LoadDataFlag is set on success, on the empty case and on failure, so it shows
                // that a load was attempted, not that it succeeded.
                LoadDataFlag = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                LoadDataFlag = true;
                //打开配置项界面

                frmAppConfig frmConfig = new frmAppConfig();
                // If the configuration dialog is accepted, the configuration is reloaded and the
                // whole load is run again, so it can repeat for as long as loading fails and the
                // user keeps confirming.
                bool? isSure = frmConfig.ShowDialog();
                if (isSure == true)
                {
                    AppConfigOperater.LoadConfig();
                    BandOfflineData();
                }
            }
        }

        private void Pagination_SourceChanged(List<Galrarix.BaseLeaf> sender)
        {
            try
            {
                // The received list is bound according to the mode at the time it arrives, so the
                // mode must not change between setting the delegate and this callback.
                if (m_LoadDataType == LoadObjType.Product)
                {
                    this.BindProductList(sender);
                }
                else
                {
                    this.BindCompanyList(sender);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            //打开配置项界面

            frmAppConfig frmConfig = new frmAppConfig();
           // After the new configuration is loaded, ChangeUrl brings the mode in line with the
           // combo box before the tree and list are rebuilt.
           bool? isSure= frmConfig.ShowDialog();
           if (isSure == true)
           {
               AppConfigOperater.LoadConfig();

               //改变串接地址
               ChangeUrl(null,null);
               
               BandOfflineData();
           }
        }


        private void Search()
        {
            // Tab index 0 searches by the selected tree node, 1 uses the fixed class 2 and 2 uses
            // the fixed class 3.
            switch (this.tabMain.SelectedIndex)
            {
                case 0:
                    this.SearchParts();
                    break;
                case 1:
                    this.SearchMain();
                    break;
                case 2:
                    this.SearchOut();
                    break;
                default:
                    break;
            }
        }

        private void txtsearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {

                // Only the Enter key starts a search, and it always uses the parts search whatever
                // tab is selected.
                if (e.Key != Key.Return)
                {
                    return;
                }
                this.SearchParts();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void SearchParts()
        {
            // Each search restarts at page 1 and installs a search delegate that reads the search
            // text when Pagination calls it.
            this.Pagination.CurrentPage = 1;
            if (m_LoadDataType == LoadObjType.Product)
            {
                this.Pagination.ButtonClickLogicStart = this.GetProductPartSearch;
            }
            else
            {
                this.Pagination.ButtonClickLogicStart = this.GetCompPartsSearch;
            }
            this.Pagination.ExecSearcher();
        }

        private void SearchMain()
        {
            this.Pagination.CurrentPage = 1;
            if (m_LoadDataType == LoadObjType.Product)
            {
                this.Pagination.ButtonClickLogicStart = this.GetProductMainSearch;
            }
            else
            {
                this.Pagination.ButtonClickLogicStart = this.GetCompMainSearch;
            }
            this.Pagination.ExecSearcher();
        }

        private void SearchOut()
        {
            this.Pagination.CurrentPage = 1;
            if (m_LoadDataType == LoadObjType.Product)
            {
                this.Pagination.ButtonClickLogicStart = this.GetProductOutSearch;
            }
            else
            {
                this.Pagination.ButtonClickLogicStart = this.GetCompOutSearch;
            }
            this.Pagination.ExecSearcher();
        }

        private List<Galrarix.BaseLeaf> GetProductPartSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ProductRemoting productObj = (Galrarix.B.RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");

            // Takes the category from the tree's current selection rather than m_clsId, so a null
            // selection throws and the exception reaches the caller.
            int _tclsId = (this.treeParts.SelectedItem as TreeViewGroup).ID;
            return productObj.GetProductObjByProName(strWords, page, ncount, ref nTotal, _tclsId);
        }

        private List<Galrarix.BaseLeaf> GetProductMainSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;

            Galrarix.B.RemotingModel.ProductRemoting productObj = (Galrarix.B.RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");
            // Main-category searches always use class ID 2, whatever is selected in the tree.
            int _tclsId =2;
            return productObj.GetProductObjByProName(strWords, page, ncount, ref nTotal, _tclsId);
        }

        private List<Galrarix.BaseLeaf> GetProductOutSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ProductRemoting productObj = (Galrarix.B.RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");

            // Out-source searches always use class ID 3.
            int _tclsId = 3;
            return productObj.GetProductObjByProName(strWords, page, ncount, ref nTotal, _tclsId);
        }


        /// <summary>
        /// 获取厂商
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ncount"></param>
        /// <param name="nTotal"></param>
        /// <returns></returns>
        private List<Galrarix.BaseLeaf> GetCompPartsSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ComparyRemoting compObj = (Galrarix.B.RemotingModel.ComparyRemoting)RemotingObjFactory.GetRemotingServiceObj("ComparyRemoting");
            // Like GetProductPartSearch, the category comes from the tree selection, and
            // exceptions are not caught here.
            int _tclsId = (this.treeParts.SelectedItem as TreeViewGroup).ID;
            return compObj.GetListCompByCompName(strWords, page, ncount, ref nTotal, _tclsId);
        }

        private List<Galrarix.BaseLeaf> GetCompMainSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ComparyRemoting compObj = (Galrarix.B.RemotingModel.ComparyRemoting)RemotingObjFactory.GetRemotingServiceObj("ComparyRemoting");

            // Fixed class ID 2, matching GetProductMainSearch.
            int _tclsId = 2;
            return compObj.GetListCompByCompName(strWords, page, ncount, ref nTotal, _tclsId);
        }

        private List<Galrarix.BaseLeaf> GetCompOutSearch(int page, int ncount, ref int nTotal)
        {
            string strWords = this.txtsearch.Text;
            Galrarix.B.RemotingModel.ComparyRemoting compObj = (Galrarix.B.RemotingModel.ComparyRemoting)RemotingObjFactory.GetRemotingServiceObj("ComparyRemoting");

            // Fixed class ID 3, matching GetProductOutSearch.
            int _tclsId = 3;
            return compObj.GetListCompByCompName(strWords, page, ncount, ref nTotal, _tclsId);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Resets to the default delegate and root category 1, then shows page 1; the other
                // two handlers below do the same for pages 2 and 3.
                if (m_LoadDataType == LoadObjType.Product)
                {
                    this.Pagination.ButtonClickLogicStart = this.GetProductParts;
                }
                else
                {
                    this.Pagination.ButtonClickLogicStart = this.GetCompList;
                }
                m_clsId = 1;
                this.Pagination.CurrentPage = 1;
                this.Pagination.ExecSearcher();
                this.Pagination.SetBtnEnable();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {

            try
            {
                if (m_LoadDataType == LoadObjType.Product)
                {
                    this.Pagination.ButtonClickLogicStart = this.GetProductParts;
                }
                else
                {
                    this.Pagination.ButtonClickLogicStart = this.GetCompList;
                }
                m_clsId = 1;
                // Jumps straight to page 2 of category 1; unlike the page 1 handler, SetBtnEnable
                // is not called.
                this.Pagination.CurrentPage = 2;
                this.Pagination.ExecSearcher();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (m_LoadDataType == LoadObjType.Product)
                {
                    this.Pagination.ButtonClickLogicStart = this.GetProductParts;
                }
                else
                {
                    this.Pagination.ButtonClickLogicStart = this.GetCompList;
                }
                m_clsId = 1;
                // Page 3 of category 1, set up the same way as the page 2 handler.
                this.Pagination.CurrentPage = 3;
                this.Pagination.ExecSearcher();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void btnCutImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window's screen position in device-independent units; a maximized window is
                // captured from (0,0).
                System.Windows.Point _p = new System.Windows.Point(this.Left, this.Top);
                if (this.WindowState == WindowState.Maximized)
                {
                    _p = new System.Windows.Point(0, 0);
                }
                // TransformToDevice scales units to pixels; at 144 DPI M11 is 1.5, so an
                // 800-unit-wide window becomes a 1200-pixel capture.
                Matrix todevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                _p = todevice.Transform(_p);
                System.Drawing.Point loc = new System.Drawing.Point((int)_p.X, (int)_p.Y);
                // The position and ActualWidth/ActualHeight are in device-independent units and are
                // converted to screen pixels, truncated to int, for the capture.
                int pixwidth = (int)(this.ActualWidth * todevice.M11);
                int pixheight = (int)(this.ActualHeight * todevice.M22);
                Bitmap m_Bitmap = new Bitmap(pixwidth, pixheight);
                // The screen area under the window is copied into the bitmap, and the Graphics
                // object is disposed before the save dialog opens.
                Graphics b = Graphics.FromImage(m_Bitmap);
                b.CopyFromScreen(loc, new System.Drawing.Point(0, 0), new System.Drawing.Size(pixwidth, pixheight));
                b.Dispose();

                // The default file name is "md" followed by a timestamp down to ten-thousandths of
                // a second, so repeated captures get different names.
                string name = "md" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".jpg";
                var sfd = new Microsoft.Win32.SaveFileDialog { FileName = name, Title = "保存简图", Filter = "(图片文件)*.jpg;*.png|*.jpg;*.png" };
                if (sfd.ShowDialog() == true)
                {
                    string _fname = sfd.FileName;
                    // The bitmap is written to the chosen path and then opened with ShowPic.
                    m_Bitmap.Save(_fname);
                    ShowPic(_fname);
                    m_Bitmap.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #region 显示图片
        public void ShowPic(string pic)
        {
            // UseShellExecute with the image path as FileName opens the file through its shell
            // association, and the Arguments text is passed to that program.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = pic,
                    Arguments =
                        @"rundll32.exe C://WINDOWS//system32//shimgvw.dll,ImageView_Fullscreen",
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };
            process.Start();
        }
        #endregion

        private void btnLocal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes link type "0" into the configuration file first, then sets the factory's
                // in-memory link type, localhost address and local port. These must be set before
                // BandOfflineData, which fetches its services through the factory.
                AppConfigOperater configOperater = new AppConfigOperater();
                System.Xml.XmlDocument xmlDoc = configOperater.LoadConfigFile();
                configOperater.SetNodeValue("RemotingLinkType", "0", xmlDoc);
                xmlDoc.Save(configOperater.GetCurrentPath);

                RemotingObjFactory.LinkType = "0";
                RemotingObjFactory.RemotingIp = "localhost";
                RemotingObjFactory.RemotingPort = AppConfigOperater.GetLocalPort();

                ChangeUrl(null, null);
                BandOfflineData();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {


            Hashtable ht = new Hashtable();
            // The channel is named "tcp_md" and uses a 5000 ms connection timeout. Registration
            // runs without security, and if it throws the field is cleared.
            ht["name"] = "tcp_md";
            ht["connectionTimeout"] = 5000;
            tcpChannel = new TcpClientChannel(ht, null);
            try
            {
                ChannelServices.RegisterChannel(tcpChannel, false);
            }
            catch { tcpChannel = null; }
        }

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            if (tcpChannel != null)
            {
                ChannelServices.UnregisterChannel(tcpChannel);
            }
            CloseOfflineLocalService();
        }

        private void CloseOfflineLocalService()
        {
            Process[] pro = Process.GetProcessesByName("MdOfflineLocalService");
            // The local service process is killed only when exactly one process has that name;
            // zero or several matches leave it running.
            if (pro != null && pro.Length == 1)
            {
                pro[0].Kill();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Flipping the mode before ChangeUrl makes it find a mismatch and reload. For example,
            // mode Product with combo index 0 becomes Company, and ChangeUrl then sets Product
            // again and reloads; with an index other than 0 or 1 the flipped mode stays and
            // nothing is reloaded.
            if (m_LoadDataType == LoadObjType.Product)
            {
                m_LoadDataType = LoadObjType.Company;
                ChangeUrl(null, null);
            }
            else
            {
                m_LoadDataType = LoadObjType.Product;
                ChangeUrl(null, null);
            }
        }


        public override void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // After the base handling, the button stored in the menu item's Tag is removed from
            // the visible list; a missing menu item or tag does nothing.
            base.MenuItem_Click(sender, e);
            System.Windows.Controls.MenuItem mnuItem = sender as System.Windows.Controls.MenuItem;
            if (mnuItem == null)
            {
                return;
            }
            var btnItem = mnuItem.Tag as ImageButton;
            if (btnItem == null)
            {
                return;
            }
            this.lstProductList.Items.Remove(btnItem);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box selection decides the product/company mode, and ChangeUrl reloads the
            // list when that mode changes.
            ChangeUrl(null, null);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the search border runs the parts search, the same as pressing Enter in the
            // search box.
            SearchParts();
        }
    }
}
