/*
 * A record-history side panel that opens and closes by changing its width. Width changes raise
 * SizeChanged, which tells the owner whether the panel grew or shrank and hides the chat control's
 * history once the width reaches zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// ucChatRightRecord.xaml 的交互逻辑
    /// </summary>
    public partial class ucChatRightRecord : UserControl
    {
        public ucChatRightRecord()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 展示聊天记录记录
        /// </summary>
        public void ShowMe(int userId)
        {
            if (Visibility != Visibility.Visible)
            {
                // Loads history for userId, then widens the panel to 400 px; only runs while the
                // control is not Visible.
                txtChatHistory.Load(userId, 1);
                ChatUtility.ChatControl(this).ShowRecordHistory();
                this.Width = 400;
            }
        }
        public void HideMe()
        {
            this.Width = 0;
            if (Visibility != Visibility.Visible)
            {
                ChatUtility.ChatControl(this).HideRecordHistory();
            }
        }
        public void CloseMe()
        {
            // Casts to int so a fractional width below 1 counts as closed.
            if ((int)Width > 0)
            {
                Visibility = Visibility.Hidden;
                ChatUtility.Owner(this).IncreaseRecordWidth(false);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                // Passes true when the panel grew, for example from 0 to 400, and false when it
                // shrank.
                ChatUtility.Owner(this).IncreaseRecordWidth(e.NewSize.Width > e.PreviousSize.Width);
                if ((int)Width == 0) ChatUtility.ChatControl(this).HideRecordHistory();
            }
        }

    }
}
