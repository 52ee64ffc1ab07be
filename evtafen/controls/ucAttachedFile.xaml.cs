/*
 * Shows one attached file as a thumbnail, with the file name as its tooltip, and removes itself
 * from its parent panel when its button is clicked. The constructor reads the file's path parts,
 * size and preview image into an AttachObj once. AttachedFile stays null when the path is empty or
 * the file does not exist, and callers use that null to reject the file. The preview is converted
 * to a WPF image only when the control loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using Galrarix.Wpf.Controls;


namespace Galrarix.B.controls
{
    /// <summary>
    /// ucAttachedFile.xaml 的交互逻辑
    /// </summary>
    public partial class ucAttachedFile : UserControl
    {
        /// <summary>
        /// Image extensions are matched by a case-insensitive substring search in this string, so
        /// "PNG" and "jpeg" both count as images.
        /// </summary>
        const string bmpExtension = ".bmp.jpg.jpeg.png.gif";

        public ucAttachedFile(string fullFileName,bool isTemp=false)
        {
            this.InitializeComponent();
            this.IsTemp = isTemp;
            this.AttachedFile = getInfo(fullFileName);
        }

        /// <summary>
        /// Set for screen captures written to the temp folder; the owning form deletes such files
        /// when it clears its list.
        /// </summary>
        public bool IsTemp { get; set; }

        public AttachObj AttachedFile { get;  }

        /// <summary>
        /// Removing the control from its panel is what frees an attachment slot, because the form
        /// counts the panel's children.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            Panel panel = this.Parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(this);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            showInfo();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 根据完整的文件名，获得文件的相关信息
        /// </summary>
        /// <param name="fullFileName"></param>
        /// <returns></returns>
        private AttachObj getInfo(string fullFileName)
        {
            AttachObj attached = null;
            System.Drawing.Image image = null;

            if (!string.IsNullOrEmpty(fullFileName))
            {
                if (System.IO.File.Exists(fullFileName))
                {
                    attached = new AttachObj();
                    attached.FullPath = System.IO.Path.GetFullPath(fullFileName);
                    attached.DirectoryName = System.IO.Path.GetDirectoryName(fullFileName);
                    attached.FileName = System.IO.Path.GetFileName(fullFileName);
                    attached.PathRoot = System.IO.Path.GetPathRoot(fullFileName);
                    attached.FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fullFileName);
                    // The extension is stored without its dot, so "report.PDF" gives "PDF". A file
                    // with no extension gives an empty string, which IndexOf finds at position 0,
                    // so it takes the image branch.
                    attached.Extension =System.IO.Path.GetExtension(fullFileName).Replace(".","");

                    System.IO.FileInfo fo=new System.IO.FileInfo(fullFileName);
                    attached.Size = fo.Length;
                    // Size in megabytes as a double; for example, 2097152 bytes gives 2.0.
                    attached.SizeUnitM = fo.Length / 1024.0/ 1024.0;

                    #region 获得预览图像
                    if (bmpExtension.ToUpper().IndexOf(attached.Extension.ToUpper()) > -1)
                    {
                        try
                        {
                            image = Galrarix.Drawing.ImageHelper.GetImageByFile(attached.FullPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Non-image files get the application icon from the program folder as
                        // their preview. If either load fails, Thumbnail stays null and showInfo
                        // leaves the image empty.
                        try
                        {
                            fullFileName = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "app.ico");
                            image = System.Drawing.Image.FromFile(fullFileName);
                        }
                        catch(Exception)
                        {
                        }
                    }
                    #endregion

                    attached.Thumbnail = image;
                }
            }
            return attached;
        }

        private void showInfo()
        {
            if (AttachedFile != null)
            {
                this.imgSketch.ToolTip =AttachedFile.FileName;
                this.imgSketch.Source = getImage(AttachedFile.Thumbnail);
            }
        }

        private System.Windows.Media.ImageSource getImage(System.Drawing.Image image)
        {
            System.Windows.Media.ImageSource imgSource = null;
            MemoryStream stream = null;
            if (image != null)
            {
                stream = new MemoryStream() ;
                // The GDI+ image is encoded as PNG into memory, and that stream is converted into
                // an ImageSource for the WPF Image control.
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                System.Windows.Media.ImageSourceConverter cvter = new System.Windows.Media.ImageSourceConverter();
                imgSource = (ImageSource)cvter.ConvertFrom(stream);
            }
           return imgSource;
       }
    }
}
