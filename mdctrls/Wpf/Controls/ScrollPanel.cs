/*
 * A Grid that shows one child at a time as a page. Initialization hides every child. ScrollInView
 * clamps the requested index, shows that child and collapses the one shown before. It then calls
 * ScrollToView on the new child if that child implements IScrollPanelItem. prePageIndex records
 * the visible page and starts at -1 for none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galrarix.Wpf.Controls
{
    public class ScrollPanel : Grid
    {
        static ScrollPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollPanel), new FrameworkPropertyMetadata(typeof(ScrollPanel)));
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(e.Property, e.NewValue);
        }

        private int prePageIndex = -1;

        public bool AutoLoadFirst { get; set; }

        /// <summary>
        /// 當對象完成初始化時，引發 
        /// System.ComponentModel.ISupportInitialize.EndInit() 方法。
        /// </summary>
        /// <param name="e">包含事件資料 。</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The designer keeps all children visible.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            if (this.Children.Count > 0)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    this.Children[i].Visibility = Visibility.Hidden;
                }
                // AutoLoadFirst is a plain property, so only a value set before initialization
                // finishes takes effect here.
                if (AutoLoadFirst)
                {
                    this.ScrollInView(0);
                }
            }
        }

        public void ScrollInView(int pageIndex)
        {
            if (this.Children.Count == 0)
                return;

            if (pageIndex < 0)
                pageIndex = 0;

            // With 5 children, a request for 9 becomes 4, and a request for -2 becomes 0.
            if (pageIndex >= this.Children.Count)
                pageIndex = this.Children.Count - 1;

            // If the page is already shown, the method returns before ScrollToView can run again.
            if (pageIndex == this.prePageIndex)
                return;

            this.Children[pageIndex].Visibility = Visibility.Visible;
            if (prePageIndex >= 0)
                this.Children[prePageIndex].Visibility = Visibility.Collapsed;

            this.prePageIndex = pageIndex;

            var iscrollpanel = this.Children[pageIndex] as IScrollPanelItem;
            if (iscrollpanel != null) iscrollpanel.ScrollToView();
        }
    }
}
