using System.Windows;
using System.Windows.Controls;

namespace Melvaria
{
    /// <summary>
    /// 翻页条：点首页、上一页、下一页、末页时，NewPage 为要去的页，然后引发 Click。
    /// </summary>
    public partial class MdPage : UserControl
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MdPage));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private int page = 1;
        private int pages = 1;

        /// <summary>
        /// 要去的页 (从 1 开始)。
        /// </summary>
        public int NewPage { get; private set; }

        public MdPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示当前页 page 和由记录总数 total、每页条数 pageSize 算出的页数。
        /// </summary>
        public void SetPages(int page, int total, int pageSize)
        {
            this.page = page;
            pages = (total + pageSize - 1) / pageSize;
            if (pages < 1) pages = 1;
            lblPage.Content = string.Format("第 {0}/{1} 页，共 {2} 条", page, pages, total);
            btnFirst.IsEnabled = btnPrev.IsEnabled = page > 1;
            btnNext.IsEnabled = btnLast.IsEnabled = page < pages;
        }

        private void btnPage_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnFirst) NewPage = 1;
            else if (sender == btnPrev) NewPage = page - 1;
            else if (sender == btnNext) NewPage = page + 1;
            else NewPage = pages;
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }
    }
}
