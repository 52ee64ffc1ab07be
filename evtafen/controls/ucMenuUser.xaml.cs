/*
 * Shows one user entry in a menu. IntializeUserInfo stores the user, then on a background task
 * works out whether it is the logged-in user and resolves a logo path and a company label. It then
 * hands the results to the UI thread to fill the logo, Tag and text fields. SetCheckVisible
 * toggles a check mark, and a left mouse press raises ClickMenu with the control as sender.
 */
using System;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrarix.B.controls
{
    /// <summary>
    /// ucMenuUser.xaml 的交互逻辑
    /// </summary>
    public partial class ucMenuUser : UserControl
    {
        public ucMenuUser()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 是否是当前用户
        /// </summary>
        public bool IsCurrUser { get; set; }
        public UserObj MenuUser { get; set; }
        public void IntializeUserInfo(UserObj obj)
        {
            this.MenuUser = obj;
            // Lookups run off the UI thread, so IsCurrUser may still hold its earlier value right
            // after this method returns.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (obj.ID == UserConfig.LoginUserID)
                {
                    this.IsCurrUser = true;
                }
                else
                {
                    this.IsCurrUser = false;
                }
                string logopath = ImageUtility.GetUserLogoPath(obj.ID, obj.CompID, false, "");
                string CompName = "";
                // A CompID of 0 or less gets the fixed personal-account label instead of a company
                // lookup.
                if (obj.CompID > 0)
                {
                    CompName = Company.GetInfo(obj.CompID, DataLevel.Level1).Name;
                }
                else
                {
                    CompName = "个人帐号";
                }
                // Invoke blocks the background task until the UI thread has applied the values,
                // because controls may only be touched on their owning thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.imglogo.Background = new ImageBrush(ImageSourceHelper.GetImageSourceByFile(logopath));
                    this.Tag = obj;
                    if (obj != null)
                    {
                        this.txtUserMelvaria.Text = obj.MelvariaNumber;
                        this.txtType.Text = CompName;
                    }
                }));
            });
        }

        public void SetCheckVisible(bool isvisible)
        {
            // Passing false clears the source, so no check mark is drawn.
            this.imgcheck.Source = isvisible ? new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/evtafen;component/images/menu_check.png")) : null;
        }


        public delegate void OnClickMenu(object sender);

        public event OnClickMenu ClickMenu;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The event is raised only when a handler is attached.
            if (this.ClickMenu != null)
            {
                this.ClickMenu(this);
            }
        }

    }
}
