/*
 * Hosts a recent-history view whose three toggle options map to positions 0, 1 and 2 of myRecent.
 * Each click handler scrolls straight to its position. ScrollToView, from IScrollPanelItem,
 * scrolls again to whichever option is checked.
 */
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// ucRecentHistory.xaml 的交互逻辑
    /// </summary>
    public partial class ucRecentHistory : UserControl, IScrollPanelItem
    {
        public ucRecentHistory()
        {
            InitializeComponent();
        }

        #region IScrollPanelItem 成员

        public void ScrollToView()
        {
            // A LoginUserID of 0 or less leaves the scroll position unchanged.
            if (UserConfig.LoginUserID > 0)
            {
                if (this.mySession.IsChecked == true)
                {
                    this.myRecent.ScrollInView(0);
                }
                else if (this.myViewComp.IsChecked == true)
                {
                    this.myRecent.ScrollInView(1);
                }
                else
                {
                    // Used when neither of the first two options is checked, including when
                    // IsChecked is null.
                    this.myRecent.ScrollInView(2);
                }
            }
        }

        #endregion

        private void mySession_Click(object sender, RoutedEventArgs e)
        {
            this.myRecent.ScrollInView(0);
        }

        private void myViewComp_Click(object sender, RoutedEventArgs e)
        {
            this.myRecent.ScrollInView(1);
        }

        private void myDown_Click(object sender, RoutedEventArgs e)
        {
            this.myRecent.ScrollInView(2);
        }
    }
}
