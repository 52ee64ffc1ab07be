/*
 * Image message bubble for chat. It shows a picture file scaled down to a maximum width, falls
 * back to a fixed error image when the file cannot be shown, and offers view, copy, save-as and a
 * re-download button. IsReplace records whether the current picture loaded. The network
 * constructor and the refresh handler share the same checks: a missing file, a file of exactly
 * 1009 bytes or a failed decode all lead to the error image with the refresh button visible.
 * Pictures are read fully into memory and their stream closed, so the file on disk is not held
 * open.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galrarix.B
{
    /// <summary>
    /// ucMsgFDJ.xaml 的交互逻辑
    /// </summary>
    public partial class ucMsgFDJ : Grid
    {
        /// <summary>
        /// 是否可以替代原来的文件(用于第二次下载图片)
        /// </summary>
        public bool IsReplace { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// One preview window per message, created with the control and reused for every view.
        /// </summary>
        private frmViewPictureEx frm = new frmViewPictureEx();

        /// <summary>
        /// 图片的最大宽度(重新下载后按它显示)
        /// </summary>
        private double maxWidth;

        /// <summary>
        /// 显示图片消息
        /// </summary> 
        public ucMsgFDJ(string fileName, double maxWidth)
        {
            InitializeComponent();
            this.FileName = fileName;
            this.maxWidth = maxWidth;
            // Used for local pictures: on failure the error image shows, but no refresh button.
            if (!ShowNormalImage(maxWidth))
            {
                //错误图片
                this.IsReplace = false;
                ShowErrorImage();
            }
            else
            {
                this.IsReplace = true;
            }
        }

        /// <summary>
        /// 显示图片消息
        /// </summary> 
        public ucMsgFDJ(string fileName, double maxWidth, bool IsNet)
        {
            InitializeComponent();
            this.FileName = fileName;
            this.maxWidth = maxWidth;
            if (IsNet)
            {
                //网络
                if (!File.Exists(this.FileName))
                {
                    // A missing network picture leaves the image empty, hides the view button and
                    // shows only the refresh button.
                    this.IsReplace = false;
                    //提示错误,显示刷新按钮
                    this.btnReresh.Visibility = Visibility.Visible;
                    this.btnView.Visibility = Visibility.Collapsed;
                    return;
                }
                FileInfo info = new FileInfo(this.FileName);
                // A file of exactly 1009 bytes gets the error image and refresh button without any
                // attempt to decode it.
                if (info.Length != 1009)
                {
                    if (!ShowNormalImage(maxWidth))
                    {
                        //错误图片 
                        this.IsReplace = false;
                        //提示错误,显示刷新按钮 
                        ShowErrorImage();
                        this.btnReresh.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.IsReplace = true;
                    }
                }
                else
                {
                    //错误图片 
                    this.IsReplace = false;
                    //提示错误,显示刷新按钮 
                    ShowErrorImage();
                    this.btnReresh.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (!ShowNormalImage(maxWidth))
                {
                    //错误图片 
                    this.IsReplace = false;
                    ShowErrorImage(); 
                }
                else
                {
                    this.IsReplace = true;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ShowPictureView();
        }

        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowPictureView();
        }

        private void ShowPictureView()
        {
            try
            {
                // The preview opens only for an existing file; a missing file or an exception from
                // the preview produces a message box instead.
                if (!string.IsNullOrEmpty(FileName) && System.IO.File.Exists(FileName))
                {
                    frm.IntializeListImagePath(FileName);
                    this.frm.Visibility = System.Windows.Visibility.Visible;  
                }
                else
                {
                    MessageBoxEx.Show("找不到图片文件！", "预览", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception err)
            {
                MessageBoxEx.Show(err.Message, "预览", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 显示图片
        /// </summary> 
        private bool ShowNormalImage(double maxWidth)
        {
            if (!string.IsNullOrEmpty(FileName) && System.IO.File.Exists(FileName))
            {
                try
                {
                    ImageSource bmp = GetImageSourceByFile(this.FileName);
                    if (bmp != null)
                    {
                        // A picture wider than maxWidth is scaled keeping its aspect ratio, so 800
                        // by 600 with maxWidth 400 becomes 400 by 300; narrower pictures keep
                        // their size.
                        if (bmp.Width > maxWidth)
                        {
                            this.imgPicture.Width = maxWidth;
                            this.imgPicture.Height = maxWidth / bmp.Width * bmp.Height;
                        }
                        else
                        {
                            this.imgPicture.Width = bmp.Width;
                            this.imgPicture.Height = bmp.Height;
                        }
                        this.imgPicture.Source = bmp;
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            // A missing file, a null source or a decode exception all return false, and the caller
            // then shows the error image.
            return false;
        }

        /// <summary>
        /// 得到图像资源
        /// </summary> 
        private static ImageSource GetImageSourceByFile(string bitmapPath)
        {
            if (string.IsNullOrEmpty(bitmapPath))
                return null;

            // Pack URIs are loaded straight from application resources; any other path must exist
            // on disk or null comes back.
            if (bitmapPath.StartsWith("pack://"))
            {
                return new BitmapImage(new Uri(bitmapPath));
            }
            if (!System.IO.File.Exists(bitmapPath))
                return null;

            System.IO.FileStream stream = null;
            BitmapImage imageSource = null;
            try
            {
                stream = new System.IO.FileStream(bitmapPath, System.IO.FileMode.Open);
                imageSource = new BitmapImage();
                imageSource.BeginInit();
                // OnLoad decodes the whole picture during EndInit, so closing the stream in
                // finally leaves the returned image usable.
                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                imageSource.StreamSource = stream;
                imageSource.EndInit();
            }
            catch (Exception)
            {
                // A file that cannot be opened or decoded yields null instead of an exception.
                imageSource = null;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            return imageSource;
        }

        private void ShowErrorImage()
        {
            // The error image has a fixed 64 by 48 size, and the view button is hidden since there
            // is no picture to preview.
            this.imgPicture.Source = GetImageSourceByFile("pack://application:,,,/chat;component/images/errorimg.png");
            this.imgPicture.Width = 64;
            this.imgPicture.Height = 48;
            this.btnView.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void menuCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors are swallowed, including the cast failing when the source is not a
                // BitmapSource.
                Clipboard.SetImage((BitmapSource)this.imgPicture.Source);
            }
            catch (Exception)
            {
            }
        }

        private void menuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // The dialog offers only .jpg names; writing is left to SaveImageSource, and its
                // errors appear in a warning box.
                dlg.Filter = "*.jpg|*.jpg";
                if (dlg.ShowDialog() == true)
                {
                    Wpf.Utility.ImageSourceHelper.SaveImageSource(imgPicture.Source, dlg.FileName);
                }
            }
            catch (Exception err)
            {
                MessageBoxEx.Show(err.Message, "图片另存为...", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 重新下载，获取正确的图片
        /// </summary> 
        private void btnReresh_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(FileName))
                return;
            // Takes the text after the last backslash up to its first dot, so a path ending in
            // abc.png gives abc; the new copy is stored as abc.jpg in the receive folder.
            string fileName = FileName.Substring(FileName.LastIndexOf("\\") + 1);
            fileName = fileName.Substring(0, fileName.IndexOf('.'));//去掉后缀名
            string newpath = UserConfig.ReceiveFiles + fileName + ".jpg";
            try
            {
                // Any older copy at the target is deleted first, so a leftover file cannot pass
                // the existence check after a failed download; deletion errors are ignored.
                if (File.Exists(newpath))
                {
                    File.Delete(newpath);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Downloads with a 120000 ms timeout from the picture server, using a fixed prefix
                // and the name plus .png; any download exception is swallowed and the display
                // stays as it was.
                Net.WebAPI.GetClient(120000).DownloadFile(AppUtility.PicHttpServer() + "dGVtcA==_" + fileName + ".png", UserConfig.ReceiveFiles + fileName + ".jpg");
                if (!File.Exists(newpath))
                {
                    ShowErrorImage();
                    this.btnReresh.Visibility = Visibility.Visible;
                    return;
                }
                FileInfo info = new FileInfo(newpath);
                // FileName moves to the new path before the checks, so later views and saves use
                // the downloaded file even when it shows as an error.
                this.FileName = newpath;
                // Success needs both a size other than 1009 bytes and a successful decode; only
                // then does the view button come back and the refresh button hide.
                if (info.Length != 1009 && ShowNormalImage(maxWidth))
                {
                    //显示正常图片
                    this.IsReplace = true;
                    this.btnView.Visibility = Visibility.Visible;
                    this.btnReresh.Visibility = Visibility.Collapsed; 
                }
                else
                {
                    ShowErrorImage();
                    this.btnReresh.Visibility = Visibility.Visible;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
