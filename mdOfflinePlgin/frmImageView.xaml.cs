/*
 * Shows an image file in one shared window that is created on the first valid call and reused
 * afterwards. Show checks the path, loads the image, and sizes the Image control to the picture,
 * clamped to the primary screen, before making the window visible. Closing is cancelled and the
 * window only collapsed, so the static instance stays usable. Any exception while loading or
 * sizing is swallowed and the window stays hidden.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// frmImageView.xaml 的交互逻辑
    /// </summary>
    public partial class frmImageView : Galrarix.Wpf.Controls.BaseWindow
    {
        /// <summary>
        /// Single shared instance; null until Show first gets an existing file.
        /// </summary>
        private static frmImageView view;
        public frmImageView()
        {
            InitializeComponent();
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            e.Cancel = true;
        }


        /// <summary>
        /// 图片路径
        /// </summary>
        /// <param name="imagePath"></param>
        public static void Show(string imagePath)
        {
            // A null, empty or nonexistent path returns without creating or showing anything.
            if (string.IsNullOrEmpty(imagePath)||!File.Exists(imagePath)) { return; }
            if (view == null)
            {
                view = new frmImageView();
            }
            try
            {
                ImageSource imgSource = Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(imagePath);

                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                // Each side keeps a 10-unit margin: with a 1920-wide screen, widths of 2500 or
                // 1915 both exceed 1910 and become 1920, while 1900 stays 1900.
                if (imgSource.Width > screenWidth - 10)
                {
                    view.imgView.Width = screenWidth;
                }
                else
                {
                    view.imgView.Width = imgSource.Width;
                }
                if (imgSource.Height > screenHeight - 10)
                {
                    view.imgView.Height = screenHeight;
                }
                else
                {
                    view.imgView.Height = imgSource.Height;
                }
                view.imgView.Source =imgSource;
                view.Visibility = Visibility.Visible;
                view.Activate();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Close runs BaseWindow_Closing, so this hides the window rather than destroying it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
