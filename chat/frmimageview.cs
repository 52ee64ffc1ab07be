/*
 * Displays an image file in one shared viewer window that is created on first use and hidden
 * instead of closed, so later calls reuse it. Show ignores empty paths and missing files, sizes
 * the image control from the image capped at the screen size, and then brings the window forward.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B
{
    /// <summary>
    /// frmImageView.xaml 的交互逻辑
    /// </summary>
    public partial class frmImageView : BaseWindow
    {
        /// <summary>
        /// Shared viewer instance; it outlives a close because the Closing handler only hides it.
        /// </summary>
        private static frmImageView view;

        public frmImageView()
        {
            this.InitializeComponent();
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
            e.Cancel = true;
        }

        public static void Show(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
            {
                return;
            }

            if (view == null)
            {
                view = new frmImageView();
            }

            try
            {
                var imageSource = ImageSourceHelper.GetImageSourceByFile(imagePath);
                double maxWith = SystemParameters.PrimaryScreenWidth;
                double maxHeight = SystemParameters.PrimaryScreenHeight;
                // Sizes above the screen size minus 10 snap to the full screen size: on a 1920
                // wide screen a 1915 wide image gets 1920, while a 1900 wide one keeps 1900.
                if (imageSource.Width > maxWith - 10)
                {
                    view.imgView.Width = maxWith;
                }
                else
                {
                    view.imgView.Width = imageSource.Width;
                }

                if (imageSource.Height > maxHeight - 10)
                {
                    view.imgView.Height = maxHeight;
                }
                else
                {
                    view.imgView.Height = imageSource.Height;
                }
                view.imgView.Source = imageSource;
                view.Visibility = System.Windows.Visibility.Visible;
                view.Activate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Close raises Closing, which hides the window and cancels the close, so the shared
        /// instance stays usable.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
