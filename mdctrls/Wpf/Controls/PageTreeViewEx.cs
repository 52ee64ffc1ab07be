/*
 * A tree view for paged loading that raises ScrolToBottomEvent when the user scrolls to within 20
 * pixels of the end of its template's scroll viewer. Callers bracket each page load with
 * BeginLoadData and EndLoadData. While loading is under way, scrolling raises nothing, and
 * finishing a load advances PageIndex. StartBind runs bind callbacks one at a time on worker tasks
 * and uses a shared version counter so that a reload makes earlier binds stale.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Galrarix.Wpf.Controls
{
    public class PageTreeViewEx : TreeViewEx
    {
        private const int LeafHeight = 30;

        private bool IsLoading;

        private readonly object bindLock = new object();
        /// <summary>
        /// Volatile because StartBind changes it while worker tasks read it through IsCurrentBind.
        /// </summary>
        private volatile int bindVersion;

        public PageTreeViewEx()
        {
            // Pages are counted from 1, and PageCount here is 20 per page.
            this.PageIndex = 1;
            this.PageCount = 20;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a ScrollViewer with this name, because its ScrollChanged
            // drives the bottom detection.
            var scroll = this.Template.FindName("_tv_scrollviewer_", this) as ScrollViewer;

            scroll.ScrollChanged += new ScrollChangedEventHandler(Scroll_ScrollChanged);
        }
        public static readonly RoutedEvent ScrolToBottomEventEvent = EventManager.RegisterRoutedEvent(
            "ScrolToBottomEvent", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(PageTreeViewEx));
        public event RoutedEventHandler ScrolToBottomEvent
        {
            add { this.AddHandler(ScrolToBottomEventEvent, value); }
            remove { this.RemoveHandler(ScrolToBottomEventEvent, value); }
        }
        /// <summary>
        /// 指示開始加載
        /// 此時滾動不引發下拉事件
        /// </summary>
        public void BeginLoadData()
        {
            //加鎖，
            this.IsLoading = true;            
        }

        /// <summary>
        /// 指示加載完成
        /// 滾動引發下拉事件
        /// 並且把頁數加1
        /// </summary>
        public void EndLoadData()
        {
            // The next scroll to the bottom then asks for the following page, for example page 2
            // after page 1 has loaded.
            this.PageIndex += 1;
            this.IsLoading = false;
        }

        /// <summary>
        /// Runs bind on a worker task, one bind at a time. A reload starts a new version: a bind
        /// still waiting from before it is skipped, and one already running sees IsCurrentBind
        /// turn false for its version.
        /// </summary>
        protected void StartBind(bool reload, Action<int> bind)
        {
            if (reload)
                bindVersion++;
            // The version is captured after any reload increment. If it is 3 and a reload makes it
            // 4, a queued task that captured 3 fails IsCurrentBind and is skipped.
            int version = bindVersion;
            Task.Factory.StartNew(() =>
            {
                lock (bindLock)
                {
                    if (IsCurrentBind(version))
                        bind(version);
                }
            });
        }

        protected bool IsCurrentBind(int version)
        {
            return version == bindVersion;
        }

        public int PageIndex { get; set; }

        public int PageCount { get; set; }

        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.IsLoading)
                return;

            int offset = (int)e.VerticalOffset;

            // Offsets near the top raise nothing, so a list that fits within its viewport, with
            // offset 0, never asks for more.
            if (offset <= 20)
                return;

            int height = (int)e.ViewportHeight;

            // Extent 1000, viewport 400 and offset 585 give |1000 - 985| = 15, which is at most
            // 20, so the event is raised.
            if(Math.Abs((int)e.ExtentHeight - (offset + height)) <= 20)
            {
                this.RaiseEvent(new RoutedEventArgs(ScrolToBottomEventEvent, this));
            }            
        }
    }
}
