/*
 * Shows a picker of the .png and .jpg images in the skin folder under the startup path, and marks
 * the image whose file name matches the user's stored skin. The constructor starts a background
 * task that lists the folder. Each image is handed to the UI thread, where a ucSkinItem is built
 * and added to panelSkin. Clicking an item moves the check mark to that item alone. The window
 * closes itself as soon as it loses activation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Galrarix.Wpf.Utility;
using System.Threading.Tasks;

namespace Galrarix.B.Config
{
    /// <summary>
    /// frmSkin.xaml 的交互逻辑
    /// </summary>
    public partial class frmSkin : Galrarix.Wpf.Controls.BaseWindow
    {
        string SkinPath = MdUtility.StartupPath + @"skin\";
        public frmSkin()
        {
            InitializeComponent();
            this.Tag = "skin";
            // The folder is listed off the UI thread, but every control is still created inside
            // Dispatcher.Invoke because panelSkin belongs to the UI thread.
            Task.Factory.StartNew(() =>
            {
                this.LoadSkins();
            });
        }

        void LoadSkins()
        {
            try
            {
                string skinPath = UserSysConfig.GetUserSkinConfig();
                string[] imgpath = System.IO.Directory.GetFiles(SkinPath);
                for(int i=0;i<imgpath.Length;i++)
                {
                    // The match is case-sensitive, so a file named "a.PNG" is skipped.
                    if (imgpath[i].EndsWith(".png") || imgpath[i].EndsWith(".jpg"))
                    {
                        // Invoke blocks until the delegate has run, so the lambda reads the
                        // current i before the loop increments it.
                        base.Dispatcher.Invoke(new Action(() =>
                        {
                            ucSkinItem item = new ucSkinItem(imgpath[i]);
                            item.MouseLeftButtonDown += Item_MouseLeftButtonDown;
                            panelSkin.Children.Add(item);
                            // Only the file whose name equals the stored skin value starts with
                            // the check mark.
                            if (skinPath == Path.GetFileName(imgpath[i]))
                            {
                                item.imgcheck.Visibility = Visibility.Visible;
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // An error such as a missing skin folder ends the whole scan and is shown as a
                // message.
                MessageBox.Show(ex.Message);
            }

        }

        void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Galrarix.B.Config.ucSkinItem obj = sender as Galrarix.B.Config.ucSkinItem;
            obj.imgcheck.Visibility = Visibility.Visible;
            foreach (var o in panelSkin.Children)
            {
                if (o as ucSkinItem != obj)
                {
                    (o as ucSkinItem).imgcheck.Visibility = Visibility.Hidden;
                }
            }
        }

        private void BaseWindow_Deactivated(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
