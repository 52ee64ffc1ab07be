/*
 * Plugin-center window that shows plugins in ucSoftPanel controls stacked in listPanel, one for
 * each pair of category path and view type, with only the selected pair visible. On load a
 * background task fetches the categories behind a wait window. It then adds the first panel and a
 * left menu button for each category whose PID is "2219". Category buttons and the All, Enabled
 * and Disabled buttons create the panel for the current pair if it is missing, then collapse all
 * the others. Each panel's Tag holds its category path as the key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrarix.Wpf.Controls;
using Galrarix.B;
using System.Threading.Tasks;
namespace Galrarix.B
{
    /// <summary>
    /// frmPluginMain.xaml 的交互逻辑
    /// </summary>
    public partial class frmPluginMain : BaseWindow
    {
        public frmWait wait;
        public frmPluginMain()
        {
            InitializeComponent();
            this.Tag = "frmPluginMain";
        }
        /// <summary>
        /// Created once per main window and reused, so every download item goes into the same list
        /// window.
        /// </summary>
        frmPluginDown frmdown = new frmPluginDown();
        private void btnDownList_Click(object sender, RoutedEventArgs e)
        {
            ShowDownList();
        }
        public void ShowDownList()
        {
            // Placed at fixed offsets from the main window's top-left corner each time it is
            // shown.
            frmdown.Left = this.Left + 493;
            frmdown.Top = this.Top + 60;
            frmdown.Show();
        }
        public void AddDownItem(ucPluginDownItem item)
        {
            frmdown.AddDownItem(item);
            ShowDownList();
        }
        private void btnSearch_RightImageButtonClick(object sender, RoutedEventArgs e)
        {
            // Only the visible panel gets the trimmed search key and is rebuilt; hidden panels
            // keep their previous key.
            foreach (var item in this.listPanel.Children)
            {
                ucSoftPanel uc = item as ucSoftPanel;
                if (uc != null)
                {
                    if (uc.IsVisible)
                    {
                        uc.searchKey = this.txtSearch.Text.Trim();
                        uc.BuildData();
                    }
                }

            }

        }
        private void btnEnable_Click(object sender, RoutedEventArgs e)
        {
            SetVisibleCurrTypePanel(ucSoftPanel.PluginViewType.StartPlugin);
        }
        private void btnDisable_Click(object sender, RoutedEventArgs e)
        {
            SetVisibleCurrTypePanel(ucSoftPanel.PluginViewType.StopPlugin);
        }
        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            SetVisibleCurrTypePanel(ucSoftPanel.PluginViewType.AllPlugin);
        }
        void SetVisibleCurrTypePanel(ucSoftPanel.PluginViewType type)
        {
            // Showing first and creating afterwards works because a new panel is visible by
            // default and every other panel was just collapsed.
            HideSoftPanel(GetCurrSelectCPath, type);
            if (GetCurrentSoftPanel(GetCurrSelectCPath, type) == null)
            {
                // The list starts non-null but is replaced by the server result, which may be
                // null, in which case no panel is created.
                if (listPluginClass != null)
                {
                    ucSoftPanel uc = new ucSoftPanel(listPluginClass);
                    uc.mainWin = this;
                    uc.ViewType = type;
                    uc.Tag = GetCurrSelectCPath;
                    this.listPanel.Children.Add(uc);
                }
            }
        }
        List<PluginClass> listPluginClass = new List<PluginClass>();
        /// <summary>
        /// Holds the selected category path; it starts at the load-time default and is updated by
        /// btnList_Click.
        /// </summary>
        string GetCurrSelectCPath = "";
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {

            GetCurrSelectCPath = "2090_2219";

            // The server call runs off the UI thread, and every change to controls goes through
            // Dispatcher.Invoke. Exceptions are swallowed, so a failed fetch leaves the window
            // empty.
            Task.Factory.StartNew(() =>
            {
                 
                try
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowWait("正在初始化...");
                    }));
                    // Assigned on the background thread and later read by click handlers on the UI
                    // thread.
                    listPluginClass = Plugin.GetServerPluginClass();
                    if (listPluginClass != null)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {

                            ucSoftPanel current = new ucSoftPanel(listPluginClass);
                            current.mainWin = this;
                            current.ViewType = ucSoftPanel.PluginViewType.AllPlugin;
                            current.Tag = "2090_2219";
                            this.listPanel.Children.Add(current);
                            foreach (PluginClass item in listPluginClass)
                            {
                                if (item.PID == "2219")
                                {
                                    ImageButton imgbtn = new ImageButton();
                                    imgbtn.Text = item.CName;
                                    imgbtn.IsCanSelected = true;
                                    imgbtn.Tag = item.CPath;
                                    imgbtn.Style = base.Resources["menuButton"] as Style;
                                    imgbtn.Click += new RoutedEventHandler(this.btnList_Click);
                                    this.LeftItems.Children.Add(imgbtn);
                                }
                            }

                        }));
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs in finally, so the wait window closes even when the fetch fails.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        wait.Close();
                    }));
                }
            });
        }
        bool isOpen(string PID,ucSoftPanel.PluginViewType type)
        {
            foreach (var item in this.listPanel.Children)
            {
                ucSoftPanel uc = item as ucSoftPanel;
                if (uc != null)
                {
                    // Tag.ToString() assumes every panel has a Tag; all panels added in this class
                    // set one.
                    if (PID == uc.Tag.ToString() && uc.ViewType == type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        ucSoftPanel GetCurrentSoftPanel(string PID, ucSoftPanel.PluginViewType type)
        {
            foreach (var item in this.listPanel.Children)
            {
                ucSoftPanel uc = item as ucSoftPanel;
                if (uc != null)
                {
                    if (PID == uc.Tag.ToString() && uc.ViewType==type)
                    {
                        return uc;
                    }
                }
            }
            return null;
        }
        ucSoftPanel GetCurrentSoftPanel()
        {
            foreach (var item in this.listPanel.Children)
            {
                ucSoftPanel uc = item as ucSoftPanel;
                if (uc != null && uc.IsVisible)
                {
                    return uc;
                }
            }
            return null;
        }
        private void btnList_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag was set to the category's CPath when it was created at load.
            string path = (sender as ImageButton).Tag.ToString(); ;
            GetCurrSelectCPath = path;
            if (!isOpen(path, GetSelectType()))
            {
                if (listPluginClass != null)
                {
                    ucSoftPanel uc = new ucSoftPanel(listPluginClass);
                    uc.mainWin = this;
                    uc.ViewType = GetSelectType();
                    uc.Tag = path;
                    this.listPanel.Children.Add(uc);
                }
            }
            HideSoftPanel(path, GetSelectType());
        }
        ucSoftPanel.PluginViewType GetSelectType()
        {
            // Checked in the order All, Disabled, Enabled; if none is selected, All is used.
            if (this.btnAll.IsSelected)
            {
                return ucSoftPanel.PluginViewType.AllPlugin;
            }
            if (this.btnDisable.IsSelected)
            {
                return ucSoftPanel.PluginViewType.StopPlugin;
            }
            if (this.btnEnable.IsSelected)
            {
                return ucSoftPanel.PluginViewType.StartPlugin;
            }
            return ucSoftPanel.PluginViewType.AllPlugin;
        }
        
        /// <summary>
        /// Despite the name, it shows the panel that matches both the path and the view type and
        /// collapses every other panel.
        /// </summary>
        void HideSoftPanel(string PID, ucSoftPanel.PluginViewType type)
        {
            foreach (var item in this.listPanel.Children)
            {
                ucSoftPanel uc = item as ucSoftPanel;
                if (uc != null)
                {
                    if (PID == uc.Tag.ToString() && uc.ViewType == type)
                    {
                        uc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        uc.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {

                // Null arguments are passed because the search handler ignores sender and event
                // data.
                btnSearch_RightImageButtonClick(null, null);
            }
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PluginOper.listBusy.Clear();
        }
        /// <summary>
        /// 显示等待窗口
        /// </summary>
        /// <param name="waitcontent">等待窗口显示的提示内容</param>
        public void ShowWait(string waitcontent)
        {
            try
            {
                // A new wait window is created when there is none or the old one is no longer
                // loaded, because a closed WPF window cannot be shown again.
                if (wait == null)
                {
                    CreateNewWait(waitcontent);
                }
                else if (!this.wait.IsLoaded)
                {
                    CreateNewWait(waitcontent);
                }
                wait.Show();

            }
            catch (Exception)
            {
                CreateNewWait(waitcontent);
            }
        }
        private void CreateNewWait(string waitcontent)
        {
            double top = this.Top;
            double left = this.Left;
            double width = this.Width;
            double height = this.Height;

            wait = new frmWait(waitcontent);
            wait.Owner = this;
            wait.WindowStartupLocation = WindowStartupLocation.Manual;
            // Centered on the main window, then shifted 70 to the right, e.g. left 100, width 800,
            // wait width 300 gives 400 - 150 + 100 + 70 = 420.
            wait.Left = width / 2 - wait.Width / 2 + left + 70;
            wait.Top = height / 2 - wait.Height / 2 + top;
        }
    }
}
