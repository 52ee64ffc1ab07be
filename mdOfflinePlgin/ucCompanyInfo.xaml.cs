/*
 * Shows one company's offline profile: the header with a certification badge, a tree of the
 * company's product classes, and a right-hand list that mixes class folders with paged product
 * buttons. BandOfflineData hands the id to LoadOfflineCompInfo, which fetches the company and its
 * classes through RemotingObjFactory, binds the tree, and then fills the list with folders
 * followed by the first product page. Tree selection, the "more" button and the search box all
 * rework that list through the shared fields m_ClsId and m_CurrentPage. Clicking a product opens
 * frmProductInfo, and double-clicking a folder jumps to its class in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// ucCompanyInfo.xaml 的交互逻辑
    /// </summary>
    public partial class frmCompanyInfo : OfflineBaseWindows
    {
        public frmCompanyInfo()
        {
            InitializeComponent();
            // Screens 1400 pixels wide or less get a maximized window; wider ones keep the default
            // width, and the height becomes 90% of the screen height (1080 gives 972).
            if (SystemParameters.PrimaryScreenWidth <= 1400)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = SystemParameters.PrimaryScreenHeight * 0.9;
            }
        }
        /// <summary>
        /// Number of the last product page fetched; 0 means none yet, because BtnMore_Click
        /// increments it before each request.
        /// </summary>
        private int m_CurrentPage = 0;
        /// <summary>
        /// Flat class list from the last company load, including the synthetic root node;
        /// BandRightList filters it by ParentID.
        /// </summary>
        private List<BaseGroup> m_lst = new List<BaseGroup>();
        /// <summary>
        /// Class whose products are paged; 0 means every product of the company.
        /// </summary>
        private int m_ClsId = 0;
        /// <summary>
        /// Per-class cache of folder preview products, filled on first display and never cleared
        /// while the window lives.
        /// </summary>
        private Dictionary<int, List<BaseLeaf>> m_DicClassProduct = new Dictionary<int, List<BaseLeaf>>();
        private int m_CompId = 0;
        private frmProcess m_ProcessFrm = null;
        /// <summary>
        /// 绑定产品列表
        /// </summary>
        /// <param name="lst"></param>
        public void BandProductList(List<BaseLeaf> lst)
        {
            lstProductList.Items.Clear();
            // Clearing first makes this a replace, while BtnMore_Click calls AppendProductList
            // directly to keep earlier pages.
            AppendProductList(lst);
        }
        private void AppendProductList(List<BaseLeaf> lst)
        {
            foreach (BaseLeaf item in lst)
            {
                Galrarix.Wpf.Controls.ImageButton subItem = new Galrarix.Wpf.Controls.ImageButton();
                subItem.Text = item.ViewName;
                ProductObj prod = (ProductObj)item;
                subItem.IconUrl = RemotingObjFactory.GetObjectImage("ProductObj", prod.ID);
                subItem.Style = this.Resources["ProductListStyle"] as Style;
                subItem.Tag = item;
                subItem.Click += new RoutedEventHandler(ImgBtn_Click);
                lstProductList.Items.Add(subItem);
                // Only when LinkType is "0" does a button get the context menu that leads to
                // MenuItem_Click.
                if (RemotingObjFactory.LinkType == "0")
                {
                    subItem.ContextMenu= base.CreateContextMenu(subItem);
                }
            }
        }
        public override  void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // After the base handling, the menu item's Tag is expected to hold the ImageButton the
            // menu was built for; any other sender or Tag leaves the list untouched.
            base.MenuItem_Click(sender, e);
            System.Windows.Controls.MenuItem obj = sender as System.Windows.Controls.MenuItem;
            if (obj == null)
            {
                return;
            }


            Galrarix.Wpf.Controls.ImageButton btn = obj.Tag as Galrarix.Wpf.Controls.ImageButton;
            if (btn == null)
            {
                return;
            }
            lstProductList.Items.Remove(btn);

        }
        void ImgBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Galrarix.Wpf.Controls.ImageButton btn = sender as Galrarix.Wpf.Controls.ImageButton;
                if (btn == null)
                {
                    return;
                }
                // The Tag was set to the BaseLeaf in AppendProductList, so only product entries
                // open a detail window.
                ProductObj prod = btn.Tag as ProductObj;
                if (prod == null)
                {
                    return;
                }
                frmProductInfo frm = new frmProductInfo();
                frm.Show();
                frm.LoadData(prod.ID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void LoadData(int compId)
        {
            // Only ensures a single frmProcess instance exists; the company itself is loaded by
            // LoadOfflineCompInfo.
            if (m_ProcessFrm==null)
            {
                m_ProcessFrm = new frmProcess();
            }
        }
        /// <summary>
        /// 加载离线公司简介
        /// </summary>
        /// <param name="compId"></param>
        public void LoadOfflineCompInfo(int compId)
        {
            try
            {

                RemotingModel.ComparyRemoting objRoot = (RemotingModel.ComparyRemoting)RemotingObjFactory.GetRemotingServiceObj("ComparyRemoting");
                CompanyObj comp = objRoot.GetCompanyObjById(compId);
                // LoadDataFlag is set on every exit, including a missing company and an exception,
                // so the flag marks that loading ended, not that it succeeded.
                if (comp == null)
                {
                    LoadDataFlag = true;
                    return;
                }
                CompInfo.DataContext = comp;
                Title = comp.Name;
                imgQY.IconUrl = RemotingObjFactory.GetObjectImage("ComparyObj", comp.ID.ToString());
                m_CompId = compId;
                // JoinLevel 2 or more gives the red "已认证" badge; for example, 1 gives the grey
                // "未认证" badge.
                if (comp.JoinLevel >= 2)
                {
                    bdRenzhen.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(237, 28, 36));
                    txtRenzhen.Text = "已认证";
                }
                else
                {
                    bdRenzhen.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
                    txtRenzhen.Text = "未认证";
                }

                RemotingModel.PkgClassExtRemoting clsRoot = (RemotingModel.PkgClassExtRemoting)RemotingObjFactory.GetRemotingServiceObj("PkgClassExtRemoting");
                List<BaseGroup> lstticeNode = clsRoot.GetListPkgClassExtByCompId(compId);
                // Synthetic "所有分类" node with ID 0 and ParentID -1; ID 0 matches the m_ClsId value
                // meaning all products.
                BaseGroup nodeAll = new BaseGroup() { Name = "所有分类", ID = 0, ParentID = -1 };
                lstticeNode.Add(nodeAll);
                treeCompClass.BindSourceByNoFixedParent(lstticeNode);

                (treeCompClass.Items[0] as TreeViewItem).IsSelected = true;
                (treeCompClass.Items[0] as TreeViewItem).IsExpanded = true;
                // Must be stored before BandRightList, which queries m_lst.
                m_lst =  lstticeNode;
                Galrarix.Wpf.Controls.TreeViewGroup selectedItem = null;
                // A null item sets m_ClsId to 0 and shows folders for the classes whose ParentID
                // is 0.
                this.BandRightList(selectedItem);

                m_ClsId = 0;
                this.m_CurrentPage = 0;
                // With the page reset to 0, BtnMore_Click requests page 1 and appends the products
                // after the folders.
                this.BtnMore_Click(null, null);

                // The handler is attached only after the first item was selected above, so that
                // selection does not trigger a second load.
                treeCompClass.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(TreeCompClass_SelectedItemChanged);


                LoadDataFlag = true;
            }
            catch
            {
                LoadDataFlag = true;
            }
        }

        void TreeCompClass_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

            try
            {
                // Each selection rebuilds the folders, then resets paging and appends the first
                // product page of the new class.
                this.BandRightList(e.NewValue as Galrarix.Wpf.Controls.TreeViewGroup);
                this.m_CurrentPage = 0;
                this.BtnMore_Click(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void BandRightClassFolderList(List<BaseGroup> lst)
        {
            foreach (BaseGroup gr in lst)
            {
                List<BaseLeaf> lstLeaf = new List<BaseLeaf>();
                // A cache hit skips the remote call; on a miss the top-four product preview is
                // fetched and stored under the class ID.
                if (m_DicClassProduct.ContainsKey(gr.ID))
                {
                    lstLeaf = m_DicClassProduct[gr.ID];
                }
                else
                {
                    RemotingModel.ProductRemoting obj = (RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");
                    lstLeaf = obj.GetChildrenTop4ByCExtId(gr.ID);
                    m_DicClassProduct.Add(gr.ID, lstLeaf);
                }
                this.MakeClassFord(gr, lstLeaf);
            }
        }

        /// <summary>
        /// 右侧树显示
        /// </summary>
        /// <param name="treeItem"></param>
        private void BandRightList(Galrarix.Wpf.Controls.TreeViewGroup treeItem)
        {
            lstProductList.Items.Clear();
            // A null item shows the class list with m_ClsId 0.
            if (treeItem == null)
            {
                m_ClsId = 0;
            }
            else
            {
                m_ClsId = treeItem.ID;
            }
            m_CurrentPage = 0;

            // For a null or non-root item, only its direct child classes are shown; for example,
            // selecting class 5 with children 7 and 8 gives folders 7 and 8.
            if (treeItem == null || treeItem.ParentID != -1)
            {
                IEnumerable<BaseGroup> query = from item in m_lst where item.ParentID == m_ClsId select item;
                BandRightClassFolderList(query.ToList());

            }//选择一级目录，显示所有二级目录
            else if (treeItem.ParentID == -1)
            {
                // A root item (ParentID -1) instead shows every class that is not a root.
                IEnumerable<BaseGroup> query = from item in m_lst where item.ParentID != -1 select item;
                BandRightClassFolderList(query.ToList());
            }
        }
        private List<BaseLeaf> GetPageList(int cid)
        {
            // Passed by ref to the paged queries, which may fill it with the total count.
            int rowCount = -1;// 总共数据条数
            int page = 20;// 每页个数
            string key = this.txtsearch.Text.Trim();
            RemotingModel.ProductRemoting objRoot = (RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");
            List<BaseLeaf> lst = null;
            // With m_ClsId 0, the cid argument is ignored and the search spans the whole company.
            if (m_ClsId == 0)
            {
                lst = objRoot.GetProductNoIDSearch(this.m_CurrentPage, page, ref rowCount, key, m_CompId);
            }
            else
            {
                // The page number passed is the already incremented m_CurrentPage, so the first
                // request after a reset asks for page 1.
                lst = objRoot.GetProductByIDSearch(cid, this.m_CurrentPage, page, ref rowCount, key, m_CompId);
            }
            return lst;
        }
        /// <summary>
        /// 增加右侧新分类的显示
        /// </summary>
        /// <param name="gr"></param>
        private void MakeClassFord(BaseGroup gr, List<BaseLeaf> lst)
        {
            
            ClassForder clsFolder = new ClassForder();
            clsFolder.Title = gr.Name;
            // Stored as text, and CompInfo_ClassDoubleClick parses it back into the class ID.
            clsFolder.Id = gr.ID.ToString();
            
            foreach (BaseLeaf item in lst)
            {
                // Entries that are not ProductObj are skipped, so a folder can show fewer than its
                // fetched items.
                ProductObj prod = item as ProductObj;
                if (prod == null)
                {
                    continue;
                }

                var imgpath = RemotingObjFactory.GetObjectImage("ProductObj", prod.ID);
                // Folder thumbnails use the local offline logo path for the product.
                string imgpathLocal = ImageUtility.GetOfflinePkgLogoPath(prod.ID, true);
                clsFolder.ChildrenFolder.Add(new ProductFolder(prod.ID, item.ViewName, imgpathLocal));
            }
            ucCompanyClassFolder folder = new ucCompanyClassFolder();
            folder.BandData(clsFolder);
            lstProductList.Items.Add(folder);

            // All four click events open the same product detail handler.
            folder.LeftRight0Click += new ImageButtonClickEvent(CompInfo_LeftRight0Click);
            folder.LeftRight10Click += new ImageButtonClickEvent(CompInfo_LeftRight0Click);
            folder.LeftRight11Click += new ImageButtonClickEvent(CompInfo_LeftRight0Click);
            folder.LeftRight1Click += new ImageButtonClickEvent(CompInfo_LeftRight0Click);
            // Double-clicking a folder selects its class in the tree instead of opening a product.
            folder.ClassDoubleClick += new EventHandler(CompInfo_ClassDoubleClick);
        }
        void CompInfo_ClassDoubleClick(object sender, EventArgs e)
        {
            try
            {
                ClassForder folder = (ClassForder)sender;
                if (folder == null)
                {
                    return;
                }
                // int.Parse round-trips the ID written by MakeClassFord.
                this.FindTreeFirstLevel(int.Parse(folder.Id));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FindTreeFirstLevel(int clsId)
        {
            // Searches top-level items first, then each item's subtree, and stops once a direct
            // match is found.
            foreach (TreeViewItem item in treeCompClass.Items)
            {
                Galrarix.Wpf.Controls.TreeViewGroup group = (Galrarix.Wpf.Controls.TreeViewGroup)item;
                if (group.ID == clsId)
                {
                    TreeViewItem subitem = treeCompClass.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (subitem == null)
                    {
                        // A match without a generated container is skipped and the search
                        // continues.
                        continue;
                    }
                    subitem.IsExpanded = true;
                    group.Focus();
                    return;
                }
                // A true result ends the top-level loop; a false one moves on to the next
                // top-level item.
                if (FindTreeNodeChild(clsId, item))
                {
                    break;
                }
            }
        }

        private bool FindTreeNodeChild(int clsId, TreeViewItem parentItem)
        {
            ItemCollection items = parentItem.Items;
            // Every branch visited during the search is left expanded, even when the class is not
            // in it.
            parentItem.IsExpanded = true;
            foreach (TreeViewItem item in items)
            {
                Galrarix.Wpf.Controls.TreeViewGroup group = (Galrarix.Wpf.Controls.TreeViewGroup)item;
                if (group.ID == clsId)
                {
                    TreeViewItem subitem = parentItem.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (subitem == null)
                    {
                        continue;
                    }
                    subitem.IsExpanded = true;
                    group.Focus();
                    // Returns true only when the match is a direct child of parentItem.
                    return true;
                }
                FindTreeNodeChild(clsId, item);
            }
            return false;
        }


        void CompInfo_LeftRight0Click(ProductFolder sender)
        {
            try
            {
                frmProductInfo frm = new frmProductInfo();
                frm.Show();
                RemotingModel.ProductRemoting obj = (RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");
                // The product is reloaded by the folder's ID before its detail form is filled.
                ProductObj prodObj = obj.GetProductObjById(sender.ID);
                frm.LoadData(prodObj.ID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The increment happens before the fetch, so m_CurrentPage always holds the page
                // just shown.
                m_CurrentPage++;
                List<BaseLeaf> lstLeaf = GetPageList(m_ClsId);

                // A short page means no more data: 13 results hide the button, while exactly 20
                // keep it visible even if the next page turns out empty.
                if (lstLeaf.Count < 20)
                {
                    btnMore.Visibility = Visibility.Collapsed;
                    btnMore.IsEnabled = false;
                }
                else
                {
                    btnMore.Visibility = Visibility.Visible;
                    btnMore.IsEnabled = true;
                }

                // Each "more" appends the next page after the products already shown.
                AppendProductList(lstLeaf);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtsearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key != System.Windows.Input.Key.Enter)
                {
                    return;
                }
                // Enter runs the same search as clicking the search border.
                Border_MouseLeftButtonDown(null,null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OfflineBaseWindows_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 绑定离线待打开的数据
        /// </summary>
        /// <param name="objId">离线打包的objId</param>
        public override void BandOfflineData(string objId)
        {
            // int.Parse throws FormatException for a non-numeric id, which is not caught here.
            LoadOfflineCompInfo(int.Parse(objId));
        }
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Galrarix.B.RemotingModel.ProductRemoting objRoot = (Galrarix.B.RemotingModel.ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");
            // The search replaces the whole list, folders included, with the matching products.
            lstProductList.Items.Clear();
            List<BaseLeaf> lst=new List<BaseLeaf>() ;

            // The class comes from the current tree selection; ID 0 searches every product of the
            // company.
            int nClsId = (treeCompClass.SelectedItem as Galrarix.Wpf.Controls.TreeViewGroup).ID;
            if (nClsId == 0)
            {
                 lst = objRoot.GetProductObjByProALLName(m_CompId, this.txtsearch.Text.Trim());
            }
            else
            {
                 lst = objRoot.GetProductObjByProALLName(m_CompId, nClsId,this.txtsearch.Text.Trim());
            }
            // Search results are not paged, so the "more" button is disabled and hidden.
            btnMore.IsEnabled = false;
            btnMore.Visibility = Visibility.Collapsed;
            BandProductList(lst);
        }


    }
}
