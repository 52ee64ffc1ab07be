/*
 * Lists companies page by page in a tree view. Each page is fetched with Company.GetDownComp on a
 * worker started through StartBind and added on the UI thread. Every scroll to the bottom calls
 * ScrollToView, which requests another bind; once a page comes back shorter than PageCount,
 * IsBoundCompleted stops further rows from being added. A user change or a SetChangeViewComp
 * notification resets paging to page 1 of 20 and reloads. After each page, the logo of every
 * top-level leaf is refreshed from its company logo path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading.Tasks;
using Galrarix;
using Galrarix.Wpf.Utility;
using Galrarix.Wpf.Controls;
using System.Threading;

namespace Galrarix.B.controls
{
    internal class ucDownComp : PageTreeViewEx, IScrollPanelItem
    {
        /// <summary>
        /// Set when a page returns null or fewer than PageCount rows; later pages are still fetched
        /// but no longer bound.
        /// </summary>
        bool IsBoundCompleted = false;
        MainWindow mainwin;
        /// <summary>
        /// Set on the first ScrollToView, when mainwin is fetched again; the wait dialog is shown
        /// only after that.
        /// </summary>
        bool IsHasParent;
        public ucDownComp()
        {
            ScrolToBottomEvent += new RoutedEventHandler(UcRecentViewComp_ScrolToBottomEvent);
            CommonDeleteEvent.SetChangeCurrUser += new CommonDeleteEvent.ChangeCurrUser(CommonDeleteEvent_SetChangeCurrUser);
            CommonDeleteEvent.SetChangeViewComp += new CommonDeleteEvent.ReBindViewComp(CommonDeleteEvent_SetChangeViewComp);
            // During construction the control is not yet inside a window, so GetWindow can return
            // null here.
            mainwin = Window.GetWindow(this) as MainWindow;
        }

        void CommonDeleteEvent_SetChangeViewComp()
        {
            CommonDeleteEvent_SetChangeCurrUser();
        }

        void CommonDeleteEvent_SetChangeCurrUser()
        {
            PageIndex = 1;
            PageCount = 20;
            IsBoundCompleted = false;
            Items.Clear();
            // StartBind hands a version number to BindData, which applies its results only when
            // IsCurrentBind confirms that version.
            StartBind(true, version => BindData(true, version));
        }

        void UcRecentViewComp_ScrolToBottomEvent(object sender, RoutedEventArgs e)
        {
            this.ScrollToView();

        }


        #region IScrollPanelItem Members

        public void ScrollToView()
        {

            if (!IsHasParent)
            {
                IsHasParent = true;
                mainwin = Window.GetWindow(this) as MainWindow;
            }
            StartBind(false, version => BindData(false, version));
        }

        void BindData(bool isreload, int version)
        {

            try
            {
                if (IsHasParent && !IsBoundCompleted)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            mainwin.ShowWait("正在加载数据...");
                        }));
                }

                List<Galrarix.BaseLeaf> listleaf = Company.GetDownComp(PageIndex, PageCount);

                this.Dispatcher.Invoke(new Action(() =>
                {

                    if (IsCurrentBind(version) && UserConfig.LoginUserID > 0)
                    {

                        try
                        {

                            BeginLoadData();
                            if (!IsBoundCompleted)
                            {
                                // Example: with PageCount 20, a page of 13 rows sets
                                // IsBoundCompleted; those 13 rows are still bound, and later
                                // results are ignored.
                                if (listleaf == null || listleaf.Count < PageCount)
                                {
                                    IsBoundCompleted = true;
                                }
                                if (listleaf != null)
                                {
                                    this.BindSourceByNoGroup(listleaf, true);

                                }
                            }
                        }
                        catch (Exception) { }
                        finally
                        {
                            EndLoadData();
                        }

                    }
                }));
                // Runs on the worker thread after each page and rescans all top-level items,
                // including those already given a logo.
                ReBindLogo();
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Dispatcher.Invoke(new Action(() =>
                {

                    if (mainwin != null && mainwin.wait != null)
                    {

                        mainwin.wait.Close();

                    }
                }));
            }


        }

        /// <summary>
        /// Waits 300 ms, then for each leaf fetches the company logo path and sets it as the
        /// background of the template's logopath Border; each UI access goes through
        /// Dispatcher.Invoke, and exceptions are swallowed.
        /// </summary>
        void ReBindLogo()
        {
            ItemCollection coll = this.Items;
            System.Threading.Thread.Sleep(300);
            try
            {
                for (int d = 0; d < coll.Count; d++)
                {
                    if (coll[d] is Galrarix.Wpf.Controls.TreeViewLeaf)
                    {
                        Galrarix.Wpf.Controls.TreeViewLeaf leaf = coll[d] as Galrarix.Wpf.Controls.TreeViewLeaf;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!leaf.IsExpanded)
                            {
                                leaf.IsExpanded = true;
                            }
                        }));
                        string logopath = ImageUtility.GetCompLogoPath(leaf.ID);
                        

                        Border logo = null;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ControlTemplate t = leaf.Template as ControlTemplate;
                            logo = t.FindName("logopath", leaf) as Border;
                        }));
                        if (logo != null)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                logo.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(logopath));
                            }));
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion
    }
}
