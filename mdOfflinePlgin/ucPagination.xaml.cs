/*
 * Pages through records with previous and next buttons. The caller supplies a query callback in
 * ButtonClickLogicStart and calls ExecSearcher to run it. ExecSearcher passes the current page and
 * page size to the callback, takes the new total count back through a ref argument, updates the
 * page text and raises SourceChanged with the returned list. Each button handler moves CurrentPage
 * first, runs the query and moves the page back if the query throws. SetBtnEnable sets both
 * buttons from the page state and can be called after a query.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// ucPagination.xaml 的交互逻辑
    /// </summary>
    public partial class ucPagination : UserControl
    {

        #region 控件事件
        public event SourceChangedEvent SourceChanged;
        #endregion


        #region 控制属性
        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount
        {
            get { return m_TotalCount; }
        }
        /// <summary>
        /// It starts at 1 so that TotalPage gives one page before any query. The callback
        /// overwrites it through the ref argument in ExecSearcher.
        /// </summary>
        private int m_TotalCount=1;

        /// <summary>
        /// 当前页
        /// </summary>
        private int m_CurrentPage=1;
        public int CurrentPage
        {
            get { return m_CurrentPage; }
            set { m_CurrentPage = value; }
        }

        /// <summary>
        /// 每页数量
        /// </summary>
        private int m_PageCount = 20;
        public int PageCount
        {
            get { return m_PageCount; }
            set { m_PageCount = value; }
        }

        /// <summary>
        /// The page text is the current page, then the page count, as in "2 / 5".
        /// </summary>
        private string strInfo = "{0} / {1}";

        #endregion
        /// <summary>
        /// The query callback gets the page number, counted from 1, and the page size. It writes
        /// the total record count back through ref. When it is null, ExecSearcher changes nothing.
        /// </summary>
        public ButtonClickLogic ButtonClickLogicStart;

        public ucPagination()
        {
            InitializeComponent();
        }

        #region 点击事件
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.CurrentPage == 1)
                {
                    return;
                }
                // The page is changed before the query because ExecSearcher reads CurrentPage.
                this.CurrentPage -= 1;

                try
                {
                    ExecSearcher(true);
                }
                catch (Exception)
                {
                    // The page is restored on failure so that it still matches the data on screen,
                    // then the error goes to the outer handler.
                    this.CurrentPage += 1;
                    throw;
                }

                if (this.CurrentPage == 1)
                {
                    this.btnPre.IsEnabled = false;
                }
                this.btnNext.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Query errors reach the user here, and the buttons are left unchanged.
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A failed query is passed on only to a caller that asks for it with throwOnError.
        /// </summary>
        public void ExecSearcher(bool throwOnError = false)
        {
            try
            {
                if (this.ButtonClickLogicStart != null)
                {
                   // m_TotalCount is updated by the callback before TotalPage reads it on the next
                   // line.
                   List<Galrarix.BaseLeaf> FullFillList = this.ButtonClickLogicStart(this.CurrentPage, this.PageCount, ref m_TotalCount);
                    int nMaxpage = this.TotalPage();
                    // With zero records TotalPage returns 0, so the text shows "1 / 1" rather than
                    // "1 / 0".
                    if (nMaxpage == 0)
                    {
                        nMaxpage = 1;
                    }

                    this.txtInfo.Text = string.Format(this.strInfo, this.CurrentPage, nMaxpage);

                    if (this.SourceChanged != null)
                    {
                        this.SourceChanged(FullFillList);
                    }
                }
            }
            catch (Exception)
            {
                // Without throwOnError a failed query is silently dropped, and the page text and
                // listeners keep their old state.
                if (throwOnError)
                    throw;
            }
        }

        /// <summary>
        /// With zero records the page count is 0, so neither next-button branch applies and btnNext
        /// keeps its current state.
        /// </summary>
        public void SetBtnEnable()
        {
           
            int nMaxpage = this.TotalPage();
            if (this.CurrentPage < nMaxpage)
            {
                this.btnNext.IsEnabled = true;
            }
            if (this.CurrentPage == nMaxpage)
            {
                this.btnNext.IsEnabled = false;
            }
            if (this.CurrentPage == 1)
            {
                this.btnPre.IsEnabled = false;
            }
            if (this.CurrentPage > 1)
            {
                this.btnPre.IsEnabled = true;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page count is taken before moving, and it is reused below to disable the
                // next button on the last page.
                int nMaxpage = this.TotalPage();
                if (this.CurrentPage >= nMaxpage)
                {
                    return;
                }
                this.CurrentPage += 1;

                try
                {
                    ExecSearcher(true);
                }
                catch (Exception)
                {
                    this.CurrentPage -= 1;
                    throw;
                }

              
                if (this.CurrentPage == nMaxpage)
                {
                    this.btnNext.IsEnabled = false;
                }
                this.btnPre.IsEnabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private int TotalPage()
        {
            // This rounds up. For example, 45 records at 20 per page gives 45/20 = 2, and the
            // remainder of 5 adds one page, so there are 3 pages. PageCount must not be zero, or
            // the division throws.
            int TotalPage = m_TotalCount / this.PageCount;
            if (m_TotalCount % PageCount > 0)
            {
                TotalPage ++;
            }
            return TotalPage;
        }
        #endregion
    }
}
