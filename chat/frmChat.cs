/*
 * Hosts a chat window that holds one chat panel per user and company pair in chatBox, with a list
 * of open chats in chatItemBox. ShowChat collapses the visible panel and then reveals or creates
 * the requested one. CloseChat removes a panel and its list item, and closes the window once
 * either collection is empty. The window width is rebuilt from a remembered chat width plus the
 * active side panel and the list column, and user resizes update that remembered width. The list
 * background gradient is built once, the first time the list becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// frmChat.xaml 的交互逻辑
    /// </summary>
    public partial class frmChat : BaseWindow
    {
        /// <summary>
        /// Set once the list background gradient has been built, so later visibility changes do not
        /// rebuild it.
        /// </summary>
        private bool IsBrushed = false;

        /// <summary>
        /// Primary screen working area, read once for the class; the constructor sizes the window
        /// from it.
        /// </summary>
        private static System.Drawing.Rectangle WorkRec =
            System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

        /// <summary>
        /// Side panel widths; GetSideWidth uses only one of them, chosen by priority: record, then
        /// file, then company info.
        /// </summary>
        public const int M_RECORD_WIDTH = 400;
        public const int M_FILE_WIDTH = 260;
        public const int M_COMPINFO_WIDTH = 200;

        /// <summary>
        /// Width of the chat area itself, kept across side panel changes; starts at 500 and is
        /// rewritten by BaseWindow_SizeChanged on user resizes.
        /// </summary>
        private double MainChatWidth = 500d;

        public int UserID { get; set; }

        public int CompID { get; set; }

        public frmChat()
        {
            this.InitializeComponent();
            // For example, a 1920 by 1040 working area gives a height of 592.8 and a width of 672.
            base.Height = WorkRec.Height * 0.57;
            base.Width = WorkRec.Width * 0.35;
        }

        public void StartChat(int userId, int compId)
        {
            chatItemBox.Init(userId, compId);
        }

        public void CloseChat(int userId, int compId)
        {
            try
            {
                //寻找用户
                var chat = GetChat(userId, compId);
                // A null result means no panel exists for this pair; a false from CloseChat leaves
                // both the panel and its list item in place.
                if (chat == null || !chat.CloseChat())
                {
                    return;
                }
                chatBox.Children.Remove(chat);
                chatItemBox.CloseChatItem(userId, compId);
                if (chatBox.Children.Count == 0 || chatItemBox.Children.Count == 0)
                {
                    this.Close();
                }
            }
            catch (Exception)
            {

            }
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every panel must agree to close; the first refusal cancels the whole window close
            // and later panels are not asked.
            for (int i = chatBox.Children.Count - 1; i >= 0; i--)
            {
                var child = chatBox.Children[i] as ucChat;
                if (child != null && !child.CloseChat())
                {
                    e.Cancel = true;
                    return;
                }
            }
            SetChatCornerRadius();
        }

        internal void ShowChat(int userId, int compId)
        {
            try
            {
                // If the requested pair is already the visible panel nothing changes; otherwise
                // the visible one is collapsed before the target is shown.
                var currentChat = GetCurrentChat();
                if (currentChat != null &&
                    currentChat.UserID == userId &&
                    currentChat.CompID == compId)
                {
                    return;
                }

                else if (currentChat!=null )
                {
                    currentChat.Visibility = Visibility.Collapsed;
                }


                var chat = GetChat(userId, compId);
                if (chat == null)
                {
                    // No panel exists yet for this pair, so one is created, added to chatBox and
                    // then initialised with the ids.
                    chatBox.Children.Add(chat = new ucChat());
                    chat.Init(userId, compId);
                }
                else
                {
                    chat.Visibility = System.Windows.Visibility.Visible;
                }
                SetChatCornerRadius();

            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// With more than one panel only the right corners are rounded (0,3,3,0); with one or none,
        /// all four corners get radius 3.
        /// </summary>
        private void SetChatCornerRadius()
        {
            if (chatBox.Children.Count > 1)
            {
                borderCorner.CornerRadius = new CornerRadius(0, 3, 3, 0);
            }
            else
            {
                borderCorner.CornerRadius = new CornerRadius(3);
            }
        }

        /// <summary>
        /// Searches from the last child backwards and returns the first panel matching both ids, or
        /// null.
        /// </summary>
        private ucChat GetChat(int userId, int compId)
        {
            for (int i = chatBox.Children.Count - 1; i >= 0; i--)
            {
                var child = chatBox.Children[i] as ucChat;
                if (child != null && child.UserID == userId && child.CompID == compId)
                {
                    return child;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the last visible panel in child order, or null when none is visible.
        /// </summary>
        private ucChat GetCurrentChat()
        {
            for (int i = chatBox.Children.Count - 1; i >= 0; i--)
            {
               var child = chatBox.Children[i] as ucChat;
                if (child != null && child.Visibility == System.Windows.Visibility.Visible)
                {
                    return child;
                }
            }
            return null;
        }

        private void chatItemBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value; the brush is built only the first time the list
            // becomes visible.
            if ((bool)e.NewValue && !IsBrushed)
            {
                IsBrushed = true;
                var linearGradientBrush = new LinearGradientBrush
				{
                    StartPoint = new Point(0, 0.5),
                    EndPoint = new Point(1, 0.5),
                };
                // Horizontal shade rising from alpha 0x10 at the left to 0x30 at 0.9, then easing
                // to 0x28 at the right edge.
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0x10, 0, 0, 0), 0));
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0x30, 0, 0, 0), 0.9));
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0x28, 0, 0, 0), 1));
                chatListBg.Background = linearGradientBrush;
                chatListBgColor.Background = Galrarix.WinConfig.BackgroundColor;
            }
            // Background and splitter follow the list's Visibility on every change, not only the
            // first.
            chatListBg.Visibility = chatItemBox.Visibility;
            chatSplit.Visibility = chatItemBox.Visibility;
        }

        internal void SetChatListWidth(int width)
        {
            // A positive width sets the column minimum to 57 while the list shows a vertical
            // scroll bar, else 46; zero or less removes the minimum so the column can close
            // completely.
            if (width > 0)
            {
                if (leftscroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    gridWindow.ColumnDefinitions[0].MinWidth = 57;
                }
                else
                {
                    gridWindow.ColumnDefinitions[0].MinWidth = 46;
                }
            }
            else
            {
                gridWindow.ColumnDefinitions[0].MinWidth = 0;
            }
            gridWindow.ColumnDefinitions[0].Width = new GridLength(width);
        }

        internal bool IsShowChatList
        {
            get
            {
                // The list column counts as shown only with two or more chat items.
                return chatItemBox.Children.Count >= 2;

            }
        }


        internal int RightInfoCount { get; set; }

        internal int RightFileTransCount { get; set; }

        internal int RightRecordCount { get; set; }

        internal void IncreaseCompInfoWidth(bool IsIncrease)
        {
            if (IsIncrease)
            {
                RightInfoCount++;
            }
            else
            {
                RightInfoCount--;
            }
            ChangeWindowWidth();
        }

        internal void IncreaseFileWidth(bool IsIncrease)
        {
            if (IsIncrease)
            {
                RightFileTransCount++;
            }
            else
            {
                RightFileTransCount--;
            }
            ChangeWindowWidth();

        }

        internal void IncreaseRecordWidth(bool IsIncrease)
        {
            if (IsIncrease)
            {
                RightRecordCount++;
            }
            else
            {
                RightRecordCount--;
            }
            ChangeWindowWidth();


        }

        /// <summary>
        /// True only while ChangeWindowWidth sets the size, so BaseWindow_SizeChanged skips
        /// updating MainChatWidth during that call.
        /// </summary>
        private bool IsWidthChanging = false;

        internal void ChangeWindowWidth()
        {
            try
            {
                IsWidthChanging = true;
                // Width works out to MainChatWidth plus side width plus 20; for example, with a
                // record panel open and no list, MinWidth is 470 + 400 = 870 and Width is 500 +
                // 870 - 450 = 920.
                base.MinWidth = 470 + GetSideWidth();
                this.Width = MainChatWidth + base.MinWidth - 450;
            }
            finally
            {
                IsWidthChanging = false;
            }
        }

        private void BaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes in the normal window state update the chat width; this inverts
            // ChangeWindowWidth, so 920 - 400 - 20 gives back 500.
            if (!IsWidthChanging && e.WidthChanged && this.WindowState == System.Windows.WindowState.Normal)
            {
                MainChatWidth = this.Width - GetSideWidth() - 20;
            }
        }

        private double GetSideWidth()
        {
            double width = 0;
            // A record panel at 400 wins over any open file or info panels, because only the first
            // matching branch applies.
            if (RightRecordCount > 0)
            {
                width = M_RECORD_WIDTH;
            }
            else if (RightFileTransCount > 0)
            {
                width = M_FILE_WIDTH;
            }
            else if (RightInfoCount > 0)
            {
                width = M_COMPINFO_WIDTH;
            }
			// Adds the list column width when the list counts as shown; for example, 400 + 150 =
			// 550 with a 150 wide column.
			if (IsShowChatList){
                 width+=gridWindow.ColumnDefinitions[0].Width.Value; 
            }
            return width;
        }
		private void chatItemBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
            // Sets the column minimum to 57 when the scroll bar shows, or to 46 when there are
            // several items; otherwise the minimum is left as it was.
            if (leftscroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                gridWindow.ColumnDefinitions[0].MinWidth = 57;
            }
			else if (chatItemBox.Children.Count > 1)
			{
				gridWindow.ColumnDefinitions[0].MinWidth = 46;
			}
		}
    }
}
