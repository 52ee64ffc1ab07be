namespace Galrarix.B {
    using System;
    using System.Text;
    using System.Linq;
    using System.Data;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Galrarix.Wpf;
    using Galrarix.Wpf.Utility;
    using System.Resources;

    /// <summary>
    /// ucLogindUser.xaml 的交互逻辑
    /// </summary>
    public partial class ucLogindUser : ListBoxItem {
        public ucLogindUser() {
            InitializeComponent();

        }

        public ucLogindUser(UserObj obj) {
            InitializeComponent();
            // Tag carries the UserObj that StartProtocol reads back to build the pipe
            // name.
            Tag = obj;

            // The logo path is looked up on a worker thread. The controls belong to the UI thread,
            // so all updates to them go through Dispatcher.Invoke.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                string logopath = ImageUtility.GetUserLogoPath(obj.ID, obj.CompID, false, "");
                Dispatcher.Invoke(new Action(() => {
                    logoFrame.Background = new ImageBrush(Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(logopath));
                    if (obj != null) {
                        txtUserName.Text = obj.ViewName;
                        txtUserMelvaria.Text = obj.MelvariaNumber;
                    }
                }));
            });

        }
    }
}
