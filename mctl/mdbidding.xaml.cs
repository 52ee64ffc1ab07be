/*
 * Drives a bidding panel whose tabs at indexes 0 to 3 show a general list, the user's own entries,
 * an approval list and a set of followed categories. Each tab fetches its data from WebSrv.srv on
 * its first visit, tracked in DataIsLoaded, and pager clicks refetch a chosen page. ListBidding
 * turns each DataRow into a Grid built by CreateGridItem and stores the BidID in Uid values. The
 * link handlers later recover that BidID by walking the Parent chain up from the clicked
 * Hyperlink. Which action links appear depends on the current account and the row's State string,
 * and approve or reject calls update the service and then relabel the row in place. Followed
 * categories are drawn as bordered tags by AddTagControl and removed through their close buttons.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Melvaria
{
    /// <summary>
    /// mdbidding.xaml 的交互逻辑
    /// </summary>
    public partial class MdBidding : UserControl
    {
        /// <summary>
        /// Index of the tab whose header was last highlighted; the selection handler uses it to
        /// restore that header's grey style before recording the new index.
        /// </summary>
        private int BidPreIndex = 0;
        /// <summary>
        /// One flag per tab index 0 to 3, set after that tab's first load so later visits keep what
        /// is already shown; index 0 is set by InitBiddingData, not by the selection handler.
        /// </summary>
        private bool[] DataIsLoaded = new bool[4];

        public MdBidding()
        {
            InitializeComponent();
        }

        #region 操作响应
        private void tabZbView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //设置新选择项标题样式
                int idx = tabZbView.SelectedIndex;
                // The cast assumes every tab header is a Label; for any other header element the
                // result is null and the highlight is skipped.
                Label label = (tabZbView.SelectedItem as TabItem).Header as Label;
                if (label != null)
                {
                    label.Foreground = Brushes.White;
                    label.Background = new SolidColorBrush(Color.FromArgb(255, 98, 190, 229));
                }
                //恢复先前选择项标题样式
                if (BidPreIndex != idx)
                {
                    // Reached only when the selection actually moved, so reselecting a tab never
                    // greys its own header. Example: moving from tab 0 to tab 2 highlights tab 2,
                    // greys tab 0 and sets BidPreIndex to 2.
                    label = (tabZbView.Items[BidPreIndex] as TabItem).Header as Label;
                    if (label != null)
                    {
                        label.Foreground = Brushes.Black;
                        label.Background = Brushes.LightGray;
                    }
                    BidPreIndex = idx;
                }
                // Tab 0 has no branch here because InitBiddingData loads it; the other branches
                // always request page 1, and after that pager clicks drive further fetches.
                if (tabZbView.SelectedIndex == 1)
                {
                    if (!DataIsLoaded[1])
                    {
                        // The flag is set only after the fetch returns, so an exception leaves it
                        // false and the next visit to the tab retries the load.
                        ListSelfBidding(1);
                        DataIsLoaded[1] = true;
                    }
                }
                else if (tabZbView.SelectedIndex == 2)
                {
                    //查看审核信息
                    if (!DataIsLoaded[2])
                    {
                        ListCheckBidding(1);
                        DataIsLoaded[2] = true;
                    }
                }
                else if (tabZbView.SelectedIndex == 3)
                {
                    if (!DataIsLoaded[3])
                    {
                        // This runs only on the first visit. While the box is hidden and
                        // unchecked, btnAddKind_Click files new entries under AppUser.Melvaria.
                        if (!AppUser.IsAdmin || AppUser.MelvariaType == 1) chkCompany.Visibility = Visibility.Collapsed;
                        ListBiddingFocus();
                        DataIsLoaded[3] = true;
                    }
                }
            }
            catch { }
        }
        //翻页
        private void pgBidSelf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // NewPage is read from the pager as the page to fetch; any exception is discarded,
                // and a failed fetch leaves the tree as it was.
                ListSelfBidding(pgBidSelf.NewPage);
            }
            catch { }
        }
        private void pgBidCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other two pagers, this one shows a failure message to the user.
                ListCheckBidding(pgBidCheck.NewPage);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
        #endregion
        private void ListSelfBidding(int page)
        {
            int total;
            // Pages hold 10 rows for the current account; total receives the overall row count,
            // which goes to the pager together with the page number and page size.
            DataSet ds = WebSrv.srv.BiddingListSelf(AppUser.Melvaria,page,10,out total);
            ListBidding(ds, false, treeBidSelf);
            pgBidSelf.SetPages(page, total, 10);
        }
        private void ListCheckBidding(int page)
        {
            int total = 0;
            DataSet ds;
            // Any company value other than "10000" limits the approval list to that company;
            // exactly "10000" selects the list across all companies.
            if (AppUser.CompanyMelvaria != "10000")
            {
                ds = WebSrv.srv.BiddingListCompanyForCheck(AppUser.CompanyMelvaria, page, 10, out total);
            }
            else
            {
                ds = WebSrv.srv.BiddingListAllForCheck(page, 10, out total);
            }
            // Passing false renders state labels and action links instead of the kind tag.
            ListBidding(ds, false, treeBidCheck);
            pgBidCheck.SetPages(page, total, 10);
        }
        private void ListBiddingFocus()
        {
            DataSet ds = WebSrv.srv.BiddingFocusList(AppUser.Melvaria);
            // Each row becomes one tag; its FocusType value decides in AddTagControl whether a
            // non-admin gets a delete button.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                AddTagControl(row["ID"].ToString(), row["FocusKind"].ToString(), row["FocusType"].ToString());
            }
        }

        public void InitBiddingData()
        {
            try
            {
                if (!DataIsLoaded[0])
                {
                    // Accounts whose name lacks the "admin@" prefix never see the approval tab;
                    // with the flag, this check runs only once.
                    if (!AppUser.Melvaria.StartsWith("admin@"))
                    {
                        tabBidCheck.Visibility = Visibility.Collapsed;
                    }
                    ListNewsBidding(1);
                    DataIsLoaded[0] = true;
                }
            }
            catch { }
        }

        private void pgBidNews_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListNewsBidding(pgBidNews.NewPage);
            }
            catch { }
        }
        private void ListNewsBidding(int page)
        {
            int total;
            // This list uses pages of 15 rather than 10, and the same 15 is passed to SetPages
            // below.
            DataSet ds = WebSrv.srv.BiddingListAll(AppUser.Melvaria,page,15, out total);
            ListBidding(ds, true, treeBidNews);
            pgBidNews.SetPages(page, total, 15);
        }
        private void ListBidding(DataSet ds, bool onlyview, TreeView cView)
        {
            // Clearing first means each call replaces the whole page; rows are appended in the
            // order the DataSet returns them.
            cView.Items.Clear();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Grid grid = CreateGridItem(onlyview, row);
                cView.Items.Add(grid);
            }
        }
        /// <summary>
        /// Builds one entry as a Grid of 3 rows and 4 columns: kind tag, stretching name link,
        /// state and dates. Row 1 holds the action links and publish date, and row 2 is a 1-unit
        /// separator. With onlyview true, only the kind, name, end date and separator are added.
        /// </summary>
        private Grid CreateGridItem(bool onlyview, DataRow row)
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The negative left margin pulls the entry 16 units to the left inside its TreeView
            // item.
            grid.Margin = new Thickness(-16,0,0,0);
            // linkName_Click reads this BidID back to open the detail view.
            grid.Uid = row["BidID"].ToString();
            Label lbKind;
            if(onlyview)
            {
                // An empty kind adds no label, so column 0 stays empty for that row.
                string kind = row["BidKind"].ToString();
                if (!string.IsNullOrEmpty(kind))
                {
                    lbKind = new Label
                    {
                        Content = "[" + kind + "]",
                        Foreground = Brushes.Green,
                        Padding = new Thickness(2),
                        FontSize = 10,
                        Margin = new Thickness(1, 1, 0, 0)                        
                    };
                    grid.Children.Add(lbKind);
                }
            }
            // In the editable layout the name block is Children[0] and the state label is
            // Children[1]. linkAccess_Click and linkReject_Click index Children[1] directly, so
            // nothing may be inserted ahead of these two.
            TextBlock txtName = new TextBlock();
            Hyperlink linkName = new Hyperlink();
            linkName.Inlines.Add(row["BidName"].ToString());
            linkName.Click += linkName_Click;
            txtName.Inlines.Add(linkName);
            txtName.Padding = new Thickness(2);
            grid.Children.Add(txtName);
            Grid.SetColumn(txtName, 1);
            string state = null;
            if(!onlyview)
            {
                state = row["State"].ToString();
                lbKind = new Label
                {
                    Content = GetState(state),
                    Foreground = Brushes.Gray,
                    Padding = new Thickness(2),
                    FontSize = 10,
                    Margin = new Thickness(1, 1, 0, 0)
                };
                grid.Children.Add(lbKind);
                Grid.SetColumn(lbKind, 2);
            }
            Label lblTime = new Label
            {
                Content = ((DateTime)row["BidEndDate"]).ToString("yyyy-MM-dd"),
                Foreground = Brushes.Red,
                Padding = new Thickness(2),
                FontSize = 10,
                Margin = new Thickness(1, 1, 0, 0)
            };
            grid.Children.Add(lblTime);
            Grid.SetColumn(lblTime, 3);
            if(!onlyview)
            {
                // The panel carries its own copy of BidID because the action handlers climb from a
                // link only as far as this panel, not to the Grid.
                StackPanel panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Uid = row["BidID"].ToString()
                };
                grid.Children.Add(panel);
                Grid.SetRow(panel, 1);
                Grid.SetColumnSpan(panel, 3);
                // && binds tighter than ||, so this means: the company's admin account, or the
                // publisher while State sorts at or below "2". The comparison is on strings, which
                // follows numeric order only for single characters: "1" passes, "3" does not.
                if ("admin@" + row["CompanyMelvaria"].ToString() == AppUser.Melvaria || state.CompareTo("2") <= 0 && AppUser.Melvaria == row["PublishMelvaria"].ToString())
                {
                    Hyperlink linkDel = new Hyperlink();
                    linkDel.Inlines.Add("删除");
                    linkDel.Foreground = Brushes.Red;
                    linkDel.Click += linkDel_Click;
                    TextBlock txtDel = new TextBlock();
                    txtDel.Inlines.Add(linkDel);
                    txtDel.Margin = new Thickness(2, 0, 2, 0);
                    panel.Children.Add(txtDel);
                    Hyperlink linkEdit = new Hyperlink();
                    linkEdit.Inlines.Add("编辑");
                    linkEdit.Foreground = Brushes.Green;
                    linkEdit.Click += linkEdit_Click;
                    TextBlock txtEdit = new TextBlock();
                    txtEdit.Inlines.Add(linkEdit);
                    txtEdit.Margin = new Thickness(2, 0, 2, 0);
                    panel.Children.Add(txtEdit);
                }
                else
                {
                    Hyperlink linkView = new Hyperlink();
                    linkView.Inlines.Add("查看");
                    linkView.Foreground = Brushes.Green;
                    linkView.Click += linkView_Click;
                    TextBlock txtView = new TextBlock();
                    txtView.Inlines.Add(linkView);
                    txtView.Margin = new Thickness(2, 0, 2, 0);
                    panel.Children.Add(txtView);
                }
                // Approve and reject appear for the company's admin while State is "3" or lower,
                // and for admin@10000 while State is "2" or higher. Example: State "1" shows them
                // only to the company admin.
                if (("admin@" + row["CompanyMelvaria"].ToString() == AppUser.Melvaria && state.CompareTo("3") <= 0) || (AppUser.Melvaria == "admin@10000" && state.CompareTo("2") >= 0))
                {
                    Hyperlink linkAccess = new Hyperlink();
                    linkAccess.Inlines.Add("通过");
                    linkAccess.Foreground = Brushes.Blue;
                    linkAccess.Click += linkAccess_Click;
                    TextBlock txtAccess = new TextBlock();
                    txtAccess.Inlines.Add(linkAccess);
                    txtAccess.Margin = new Thickness(2, 0, 2, 0);
                    panel.Children.Add(txtAccess);                    
                    Hyperlink linkReject = new Hyperlink();
                    linkReject.Inlines.Add("拒绝");
                    linkReject.Foreground = Brushes.Blue;
                    linkReject.Click += linkReject_Click;
                    TextBlock txtReject = new TextBlock();
                    txtReject.Inlines.Add(linkReject);
                    txtReject.Margin = new Thickness(2, 0, 2, 0);
                    panel.Children.Add(txtReject);
                }
                Label lbTime1 = new Label
                {
                    Content = ((DateTime)row["PublishDate"]).ToString("yyyy-MM-dd"),
                    Foreground = Brushes.Green,
                    Padding = new Thickness(2),
                    FontSize = 10,
                    Margin = new Thickness(1, 1, 0, 0)
                };
                grid.Children.Add(lbTime1);
                Grid.SetRow(lbTime1, 1);
                Grid.SetColumn(lbTime1, 3);
            }
            // A pale 1-unit line in row 2 spans all four columns; the negative bottom margin lets
            // it sit closer to the next entry.
            Border border = new Border
            {
                Height = 1,
                Background = new SolidColorBrush(Color.FromRgb(255, 220, 220)),
                Margin = new Thickness(0,0,0,-6),
                SnapsToDevicePixels = true
            };
            grid.Children.Add(border);
            Grid.SetRow(border, 2);
            Grid.SetColumnSpan(border, 4);
            return grid;
        }
        #region 招标信息的操作
        private void linkDel_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("确认要删除该招标信息么？", "招标信息", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (msg == MessageBoxResult.OK)
            {
                try
                {
                    // The Hyperlink's parent is the TextBlock holding it, and that block's parent
                    // is the action StackPanel whose Uid is the BidID.
                    Panel panel = ((sender as Hyperlink).Parent as TextBlock).Parent as Panel;
                    // The service delete runs before the entry is removed, so a failure leaves the
                    // entry on screen and shows the error message.
                    WebSrv.srv.BiddingDel(panel.Uid);
                    Grid grid = panel.Parent as Grid;
                    (grid.Parent as TreeView).Items.Remove(grid);
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "删除招标", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void linkName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name link's TextBlock sits directly in the entry Grid, so one step past the
                // TextBlock reaches the Grid's Uid.
                Grid grid = ((sender as Hyperlink).Parent as TextBlock).Parent as Grid;
                BidView bv = new BidView(grid.Uid);
                bv.ShowDialog();
            }
            catch { }
        }
        private void linkView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Panel panel = ((sender as Hyperlink).Parent as TextBlock).Parent as Panel;
                BidView bv = new BidView(panel.Uid);
                bv.ShowDialog();
            }
            catch { }
        }
        private void linkEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Panel panel = ((sender as Hyperlink).Parent as TextBlock).Parent as Panel;
                BidEdit be = new BidEdit(panel.Uid);
                be.ShowDialog();
            }
            catch { }
        }
        private void linkAccess_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("确认要审核通过该招标信息么？", "招标信息", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (msg == MessageBoxResult.OK)
            {
                try
                {
                    Panel panel = ((sender as Hyperlink).Parent as TextBlock).Parent as Panel;
                    // admin@10000 moves the bid to State "4" and any other approver to "3"; the
                    // label text set here matches what GetState gives for those codes.
                    if (AppUser.Melvaria == "admin@10000")
                    {
                        WebSrv.srv.BiddingUpdateState(panel.Uid, "4");
                        (((Grid)panel.Parent).Children[1] as Label).Content = "已发布";
                    }
                    else
                    {
                        WebSrv.srv.BiddingUpdateState(panel.Uid, "3");
                        (((Grid)panel.Parent).Children[1] as Label).Content = "企业通过";
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "招标审核", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void linkReject_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("确认要拒绝通过该招标信息么？", "招标信息", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (msg == MessageBoxResult.OK)
            {
                try
                {
                    Panel panel = ((sender as Hyperlink).Parent as TextBlock).Parent as Panel;
                    if (AppUser.Melvaria == "admin@10000")
                    {
                        // admin@10000 rejects to "2" and others to "1"; GetState labels both
                        // through its default case, which matches the text set below.
                        WebSrv.srv.BiddingUpdateState(panel.Uid, "2");
                    }
                    else
                    {
                        WebSrv.srv.BiddingUpdateState(panel.Uid, "1");
                    }
                    (((Grid)panel.Parent).Children[1] as Label).Content = "未通过";
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "招标审核", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion
        /// <summary>
        /// Maps State codes to display text: "0", "3" and "4" have their own labels, while every
        /// other value, including "1", "2" and unknown codes, gets the default label that a
        /// rejection also sets.
        /// </summary>
        private string GetState(string state)
        {
            switch (state)
            {
                case "0": 
                    return "新建";
                case "3":
                    return "企业通过";
                case "4":
                    return "已发布";
                default:
                    return "未通过";
            }
        }
        private void btnNewBidding_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Constructed without an id, unlike the edit link, which passes the BidID.
                BidEdit be = new BidEdit();
                be.ShowDialog();
            }
            catch { }
        }

        private void btnAddKind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only an exactly empty box is refused; whitespace-only text is still sent to the
                // service.
                if (txtFocusKind.Text == "") 
                {
                    MessageBox.Show("请填写关注的类别名称！", "招标关注", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // The service returns the new tag's id, which becomes the Uid later used for
                // deletion.
                string id = WebSrv.srv.BiddingFocusAdd(chkCompany.IsChecked == true ? AppUser.CompanyMelvaria : AppUser.Melvaria, txtFocusKind.Text);
                // Passing type "1" gives the new tag a delete button even for non-admins.
                AddTagControl(id, txtFocusKind.Text, "1");
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "招标关注", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void AddTagControl(string id, string kind, string type)
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Label txtLabel = new Label
            {
                Padding = new Thickness(3),
                Content = kind
            };
            grid.Children.Add(txtLabel);
            // Admins get a delete button on every tag; other users get one only on tags whose type
            // is "1".
            if (AppUser.IsAdmin || type == "1")
            {
                Label label = new Label
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(2,-3,0,0),
                    Content = "×",
                    ToolTip = "删除关注点"
                };
                Button button = new Button
                {
                    Content = label,
                    Width = 12,
                    Height = 12,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top
                };
                // The style is looked up by resource key at runtime, so if NoBorderButtonStyle is
                // missing the button keeps its default look instead of failing.
                button.SetResourceReference(Button.StyleProperty, "NoBorderButtonStyle");
                button.Click += new RoutedEventHandler(button_Click);
                grid.Children.Add(button);
                Grid.SetColumn(button, 1);
            }
            // The Border is the tag's outer element and carries the id; button_Click reaches it
            // from the button through the inner Grid.
            Border border = new Border
            {
                CornerRadius = new CornerRadius(3),
                Background = Brushes.AliceBlue,
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Gray,
                Margin = new Thickness(8),
                Uid = id,
                Child = grid
            };
            plKinds.Children.Add(border);
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Walks from the Button to its Grid and then to the Border to read the Uid set in
                // AddTagControl; the tag leaves plKinds only after the service delete succeeds.
                System.Windows.Controls.Border border = (Border)((System.Windows.Controls.Grid)((Button)sender).Parent).Parent;
                WebSrv.srv.BiddingFocusDelete(border.Uid);
                plKinds.Children.Remove(border);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "招标关注", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
