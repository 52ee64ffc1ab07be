/*
 * Shows one user's chat history in a rich text box, fifty messages per page, with four paging
 * buttons and a date picker. Load stores the user and page, fetches the whole history once through
 * GetChatList, which also works out the page count and button states, and then draws the page on a
 * worker task. LoadChatHistory does the drawing and pushes every UI change through
 * Dispatcher.Invoke, so it can run from either thread. The button handlers and the date handler
 * share m_curPage, m_nPage and m_chats and redraw only from the list already fetched, so a Load
 * with a nonzero page must run before paging draws anything.
 */
using Galrarix;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Galrarix.B
{
    public partial class ucChatHistory : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Current 1-based page of m_chats; page 1 covers indexes 0 to 49, and higher pages move
        /// further along the list.
        /// </summary>
        private int m_curPage;
        /// <summary>
        /// Target user of the last Load; LoadChatHistory draws nothing unless it is above zero.
        /// </summary>
        private int m_userID;
        /// <summary>
        /// The page count of m_chats, at PAGE_SIZE per page.
        /// </summary>
        private int m_nPage;
        public const int PAGE_SIZE = 50;
        /// <summary>
        /// Whole history for m_userID as returned by ChatHistory.GetChatList; null before the first
        /// fetch and briefly during Load.
        /// </summary>
        private List<ChatHistoryObj> m_chats;

        public ucChatHistory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// page is 1-based. With page 0 nothing is fetched, so m_chats stays null and paging draws
        /// nothing until another Load. When the fetch finds no chats, the box is left empty.
        /// </summary>
        public void Load(int targetUserId, int page)
        {
            this.m_userID = targetUserId;
            this.m_curPage = page;
            this.txtChatHistory.Document.Blocks.Clear();
            // If the date differs, this raises SelectedDateChanged. m_chats is cleared first, so
            // that handler draws nothing until m_chats is refreshed below.
            this.m_chats = null;
            this.dpChatTime.SelectedDate = new DateTime?(DateTime.Now);
            this.txtDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            if (page != 0)
            {
                if (this.GetChatList(targetUserId, null))
                {
                    // Next and Last both move toward page 1 in the handlers below, so they start
                    // disabled.
                    this.btnNext.IsEnabled = false;
                    this.btnLast.IsEnabled = false;
                    // Drawing runs on a worker task so the caller returns at once; LoadChatHistory
                    // marshals its UI work back through the Dispatcher.
                    System.Threading.Tasks.Task.Factory.StartNew(delegate
                    {
                        this.LoadChatHistory(targetUserId, page, this.m_chats);
                    });
                }
            }
        }

        /// <summary>
        /// Refreshes m_chats and, when it is not empty, m_nPage and the First and Prev buttons,
        /// which lead toward the last page. Returns false on null or empty, leaving m_nPage and the
        /// buttons as they were.
        /// </summary>
        public bool GetChatList(int userid, DateTime? msgtime = null)
        {
            m_chats = ChatHistory.GetChatList(userid, "", msgtime);

            if (m_chats == null || m_chats.Count == 0)
                return false;

            // 120 chats give 2.4, rounded up to 3 pages; 50 chats give exactly 1.
            this.m_nPage = MdConvert.ToInt32(Math.Ceiling((decimal)m_chats.Count / PAGE_SIZE), 0);

            if (this.m_nPage <= 1)
            {
                this.btnFirst.IsEnabled = false;
                this.btnPrev.IsEnabled = false;
            }
            else
            {
                this.btnFirst.IsEnabled = true;
                this.btnPrev.IsEnabled = true;
            }
            return true;
        }

        /// <summary>
        /// Draws one page of chats, appending them from the highest index down. It is called on the
        /// worker task from Load and directly on the UI thread from the handlers; Dispatcher.Invoke
        /// works from either.
        /// </summary>
        private void LoadChatHistory(int userId, int page, List<ChatHistoryObj> chats)
        {
            var maxPage = chats == null ? 0 : MdConvert.ToInt32(Math.Ceiling((decimal)chats.Count / PAGE_SIZE), 0);

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.txtChatHistory.Document.Blocks.Clear();
                    this.txtWait.Visibility = System.Windows.Visibility.Visible;
                    this.panelChatHistory.Visibility = System.Windows.Visibility.Collapsed;
                }));
                // A null or empty list, or a userId of zero or less, skips drawing but still shows
                // the empty panel below.
                if (userId > 0 && chats != null && chats.Count > 0)
                {
                    int i = 0, startIndex = 0;
                    if (chats.Count > PAGE_SIZE)
                    {
                        // Page p ends at index p*50-1, and the loop walks down to (p-1)*50, so page
                        // 1 shows indexes 49 to 0. With 120 chats, page 3 starts at 149, is
                        // clamped to 119 and shows 119 down to 100.
                        startIndex = page * PAGE_SIZE - 1;
                        if (startIndex > chats.Count - 1)
                            startIndex = chats.Count - 1;
                    }
                    else
                    {
                        // With 50 or fewer chats only page 1 can hold anything; the loop runs from
                        // the last index down to (page-1)*50, which is 0 for page 1.
                        startIndex = chats.Count - 1;
                    }
                    for (int j = startIndex; j >= (page - 1) * PAGE_SIZE; j--)
                    {
                        // Invoke blocks until the append finishes, so the lambda reads j before
                        // the loop decrements it.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            RichTextBoxMethod.AppendMessage(this.txtChatHistory, chats[j], chats[j].TargetUserCompID, true);
                        })); i++;
                        // i caps a page at 50 messages.
                        if (i == PAGE_SIZE)
                            break;
                    }
                }
                // Hides the wait text, shows the panel and scrolls to the end, where the lowest
                // index of the page was appended.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.txtWait.Visibility = System.Windows.Visibility.Collapsed;
                    this.panelChatHistory.Visibility = System.Windows.Visibility.Visible;
                    this.txtChatHistory.ScrollToEnd();
                }));
            }
            catch (Exception ex)
            {
                // On failure only the wait text changes; the final block is skipped, so the panel
                // is not shown again.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.txtWait.Text = "消息加载失败！";
                }));
            }
            
        }
        
        /// <summary>
        /// Jumps to page 1, the start of m_chats. Next and Last are disabled there because they
        /// move toward page 1. Nothing is redrawn if the view is already on page 1.
        /// </summary>
        private void ButtonLastPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.btnLast.IsEnabled = false;
            this.btnNext.IsEnabled = false;
            if (this.m_curPage != 1)
            {
                this.m_curPage = 1;
                this.LoadChatHistory(this.m_userID, this.m_curPage, this.m_chats);

                if (!this.btnPrev.IsEnabled)
                {
                    this.btnPrev.IsEnabled = true;
                }
                if (!this.btnFirst.IsEnabled)
                {
                    this.btnFirst.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Steps one page toward page 1 and disables Next and Last on arriving there.
        /// </summary>
        private void ButtonNextPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.m_curPage == 1)
            {
                return;
            }
            this.m_curPage--;
            this.LoadChatHistory(this.m_userID, this.m_curPage, this.m_chats);
            if (this.m_curPage == 1)
            {
                this.btnLast.IsEnabled = false;
                this.btnNext.IsEnabled = false;
            }
            if (!this.btnPrev.IsEnabled)
            {
                this.btnPrev.IsEnabled = true;
            }
            if (!this.btnFirst.IsEnabled)
            {
                this.btnFirst.IsEnabled = true;
            }
        }

        /// <summary>
        /// Steps one page toward m_nPage and disables First and Prev on arriving there; does
        /// nothing on the last page.
        /// </summary>
        private void ButtonPrevPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.m_curPage != this.m_nPage)
            {
                this.m_curPage++;
                this.LoadChatHistory(this.m_userID, this.m_curPage, this.m_chats);
                if (this.m_curPage == this.m_nPage)
                {
                    this.btnFirst.IsEnabled = false;
                    this.btnPrev.IsEnabled = false;
                }
                if (!this.btnNext.IsEnabled)
                {
                    this.btnNext.IsEnabled = true;
                }
                if (!this.btnLast.IsEnabled)
                {
                    this.btnLast.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Jumps to page m_nPage, redrawing even if the view is already there.
        /// </summary>
        private void ButtonFirstPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.btnFirst.IsEnabled = false;
            this.btnPrev.IsEnabled = false;
            this.m_curPage = this.m_nPage;
            this.LoadChatHistory(this.m_userID, this.m_curPage, this.m_chats);
            if (!this.btnNext.IsEnabled)
            {
                this.btnNext.IsEnabled = true;
            }
            if (!this.btnLast.IsEnabled)
            {
                this.btnLast.IsEnabled = true;
            }
        }

        /// <summary>
        /// Moves the view to the chosen day: filters m_chats to that day's chats and draws the
        /// first 50 of them as page 1 of the filtered list.
        /// </summary>
        private void dpChatTime_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!dpChatTime.SelectedDate.HasValue)
                return;
            // Set before filtering because both predicates compare against txtDate.Text.
            this.txtDate.Text = dpChatTime.SelectedDate.Value.ToString("yyyy-MM-dd");
            if (this.m_chats != null && this.m_chats.Count > 0)
            {
                List<ChatHistoryObj> list = this.m_chats.FindAll(delegate(ChatHistoryObj x)
                {
                    // A chat matches when its RecordTime, formatted with the same pattern, equals
                    // the picked date text.
                    return MdConvert.ToDateTimeString(x.RecordTime, "yyyy-MM-dd", false) == this.txtDate.Text;
                }
                );
                var index = this.m_chats.FindIndex(delegate(ChatHistoryObj x)
                {
                    return MdConvert.ToDateTimeString(x.RecordTime, "yyyy-MM-dd", false) == this.txtDate.Text;
                });
                if (list != null && list.Count > 0 && index >= 0)
                {
                    // m_curPage becomes the page of m_chats holding the day's first chat, so later
                    // paging continues from there: a first match at index 120 gives ceil(121/50) =
                    // 3.
                    m_curPage = MdConvert.ToInt32(Math.Ceiling((decimal)(index + 1) / PAGE_SIZE), 0);
                    // Draws page 1 of the filtered list, not page m_curPage of m_chats, on the
                    // calling thread.
                    this.LoadChatHistory(m_userID, 1, list);
                    // Button states follow m_curPage: page 1 blocks moving toward page 1, page
                    // m_nPage blocks moving away, and any other page allows both.
                    if (m_curPage == 1)
                    {
                        btnNext.IsEnabled = false;
                        btnLast.IsEnabled = false;
                        btnPrev.IsEnabled = true;
                        btnFirst.IsEnabled = true;
                    }
                    else if (m_curPage == m_nPage)
                    {
                        btnNext.IsEnabled = true;
                        btnLast.IsEnabled = true;
                        btnPrev.IsEnabled = false;
                        btnFirst.IsEnabled = false;
                    }
                    else
                    {
                        btnNext.IsEnabled = true;
                        btnLast.IsEnabled = true;
                        btnPrev.IsEnabled = true;
                        btnFirst.IsEnabled = true;
                    }
                }
            }

        }
    }
}
