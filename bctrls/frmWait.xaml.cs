/*
 * Shows a small wait window with an optional message and keeps it centred over its owner window.
 * The text constructor sizes the window's width to the measured message. The Loaded handler
 * subscribes to the owner's LocationChanged event, and each owner move recentres this window.
 * SetWaitContent can change the message later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrarix.B
{
    /// <summary>
    /// frmWait.xaml 的交互逻辑
    /// </summary>
    public partial class frmWait : Galrarix.Wpf.Controls.BaseWindow
    {
        public frmWait()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds the Owner captured in the Loaded handler. It stays null until then, and the
        /// recentring handler relies on it being set.
        /// </summary>
        private Window ParentWin { get; set; }
        public frmWait(string waitcontent)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(waitcontent))
            {
                this.txtWait.Text = waitcontent;
                grid1.ToolTip = waitcontent;

                // The width is the text width at size 12 in the named font plus 20. For example, a
                // message that measures 180 gives a window 200 wide.
                this.Width = MeasureTextWidth(waitcontent, 12, "微软雅黑") + 20;
            }
            else
            {
                // A null or empty message hides the text block. SetWaitContent makes it visible
                // again.
                txtWait.Visibility = System.Windows.Visibility.Collapsed;
            }

        }
        public void SetWaitContent(string waitcontent)
        {
            txtWait.Visibility = System.Windows.Visibility.Visible;
            this.txtWait.Text = waitcontent;
            this.grid1.ToolTip = waitcontent;
        }
        private double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            // The text is measured with invariant culture and left-to-right flow. The width
            // includes trailing whitespace, so trailing spaces widen the window.
            FormattedText fmText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(fontFamily.ToString()), fontSize, Brushes.Black);
            return fmText.WidthIncludingTrailingWhitespace;
        }

        private void BaseWindow_LocationChanged(object sender, EventArgs e)
        {

        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window follows its owner only if Owner is set before the window loads.
            if (this.Owner != null)
            {
                ParentWin = this.Owner;
                ParentWin.LocationChanged += ParentWin_LocationChanged;
            }
        }

        private void ParentWin_LocationChanged(object sender, EventArgs e)
        {

            // Repositioning is skipped while this window is not loaded.
            if (this.IsLoaded)
            {
                WinPoint p = new WinPoint(ParentWin.Left, ParentWin.Top);
                // The window is centred horizontally: with the parent at Left 100 and 800 wide,
                // and this window 200 wide, Left becomes 100 + 300 = 400.
                this.Left = p.X + (ParentWin.ActualWidth - this.ActualWidth) / 2;
                this.Top = p.Y + (ParentWin.ActualHeight - this.ActualHeight) / 2;
            }
        }
        /// <summary>
        /// Holds a copy of the parent's Left and Top for the centring arithmetic.
        /// </summary>
        class WinPoint
        {
            public WinPoint()
            {

            }
            public WinPoint(double x, double y)
            {
                X = x;
                Y = y;
            }
            public double X { get; set; }
            public double Y { get; set; }
        }
    }
}
