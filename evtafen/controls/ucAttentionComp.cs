/*
 * Lists the user's collected companies in a paged tree view, loading one page of leaves at a time
 * from Company.GetCollectComp. A change of current user or viewed company triggers a reload that
 * resets paging and clears the items; scrolling to the bottom asks for more. Both paths go through
 * StartBind with a version number, and BindData drops results whose version is no longer current.
 * After each load, ReBindLogo expands each leaf and sets its logo image.
 */
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using Galrarix.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrarix.B.controls
{
    class ucAttentionComp : PageTreeViewEx, IScrollPanelItem
    {
        /// <summary>
        /// Set once a page comes back null or shorter than PageCount. After that no more leaves are
        /// added until a reload clears it.
        /// </summary>
        bool IsBoundCompleted;
        MainWindow mainwin;
        bool IsHasParent;
        public ucAttentionComp()
            : base()
        {
            this.ScrolToBottomEvent += UcRecentViewComp_ScrolToBottomEvent;
            // Both notifications lead to the same full reload of the list.
            CommonDeleteEvent.SetChangeCurrUser += CommonDeleteEvent_SetChangeCurrUser;
            CommonDeleteEvent.SetChangeViewComp += CommonDeleteEvent_SetChangeViewComp;
            // While the control is still being constructed it has no parent window, so this is
            // null; ScrollToView looks it up again on its first call.
            this.mainwin = Window.GetWindow(this) as MainWindow;
        }
      
        void CommonDeleteEvent_SetChangeViewComp()
        {
            CommonDeleteEvent_SetChangeCurrUser();
        }

        void CommonDeleteEvent_SetChangeCurrUser()
        {
            // Paging restarts at page 1 with 20 leaves per page, and the completion flag is
            // cleared so BindData adds leaves again.
            this.PageIndex = 1;
            this.PageCount = 20;
            this.IsBoundCompleted = false;
            this.Items.Clear();
            StartBind(true, version => BindData(true, version));
        }

        void UcRecentViewComp_ScrolToBottomEvent(object sender, RoutedEventArgs e)
        {
            ScrollToView();
        }

        public void ScrollToView()
        {
            if (!IsHasParent)
            {
                IsHasParent = true;
                this.mainwin = Window.GetWindow(this) as MainWindow;
            }
            StartBind(false, version => BindData(false, version));
        }
        /// <summary>
        /// 数据绑定
        /// </summary>
        private void BindData(bool isreload, int version)
        {
            try
            {
                // The wait indicator needs mainwin, which is looked up only once ScrollToView has
                // run, and it is skipped after all pages are loaded.
                if (this.IsHasParent && !this.IsBoundCompleted)
                {
                    this.Dispatcher.Invoke(new Action(
               () =>
               {
                   mainwin.ShowWait("正在加载数据...");
               }));
                }

                // The fetch runs on the calling thread; only the item changes are marshalled to
                // the UI thread.
                List<BaseLeaf> listleaf = Company.GetCollectComp(this.PageIndex, this.PageCount);
               
                this.Dispatcher.Invoke(new Action(
                () =>
                {
                    // A page is applied only if its version is still the current bind and a user
                    // is logged in, so a stale page from before a reload is discarded. For
                    // example, with PageCount 20 and 12 leaves returned, the list is marked
                    // complete and the 12 leaves are still added.
                    if (IsCurrentBind(version) && UserConfig.LoginUserID > 0)
                    {
                        try
                        {
                            this.BeginLoadData();
                            if (!this.IsBoundCompleted)
                            {
                                if (listleaf == null||listleaf.Count<this.PageCount)
                                {
                                    this.IsBoundCompleted = true;
                                }
                                if (listleaf != null)
                                {
                                    this.BindSourceByNoGroup(listleaf, true);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            this.EndLoadData();
                        }
                    }
                }));

                // Logos are refreshed after every load, whether or not the page was applied. The
                // wait window is closed in finally, even when the fetch throws.
                ReBindLogo();
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Dispatcher.Invoke(new Action(
               () =>
               {
                   if (this.mainwin != null && this.mainwin.wait != null)
                   {
                       this.mainwin.wait.Close();
                   }
               }));
            }
        }

        private void ReBindLogo()
        {
            ItemCollection items = this.Items;
             // The 300 ms sleep blocks the calling thread, so this runs off the UI thread, with
             // each UI access marshalled through Dispatcher.Invoke.
             System.Threading.Thread.Sleep(300);
            try
            {
                for (int j = 0; j < items.Count; j++)
                {
                    if (items[j] is TreeViewLeaf)
                    {
                        TreeViewLeaf leaf = items[j] as TreeViewLeaf;
                        this.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            // Each leaf is expanded before its template is searched. A Border
                            // named logopath in the leaf's template receives the company logo, and
                            // leaves without one are skipped.
                            if ((!leaf.IsExpanded))
                            {
                                leaf.IsExpanded = true;
                            }
                        }));
                        string logopath = ImageUtility.GetCompLogoPath(leaf.ID, false);
                        Border compLogo = null;
                        this.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            ControlTemplate content = leaf.Template;
                            compLogo = content.FindName("logopath", leaf) as Border;
                        }));
                        if (compLogo != null)
                        {
                            this.Dispatcher.Invoke(new Action(
                        () =>
                        {
                       compLogo.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                }));
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
