/*
 * Converts images between file paths, pack URIs, byte arrays, GDI+ bitmaps and WPF image sources,
 * and renders WPF elements to GDI+ bitmaps. File loaders read the whole file into memory before
 * decoding. Several loaders return null on a missing file or a decoding failure, while the methods
 * without a try block pass exceptions to the caller. GetImageSourceByBitmap(string) opens the file
 * through GDI+ and hands the bitmap to its overload, which copies the pixels through a GDI handle.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Galrarix.Wpf.Utility
{
    /// <summary>
    /// 转化图片成为Imagesource类型的辅助类
    /// </summary>
    public static class ImageSourceHelper
    {
        /// <summary>
        /// 通过文件系统-路径形式加载图片
        /// </summary>
        /// <param name="bitmapPath"></param>
        /// <returns></returns>
        public static ImageSource GetImageSourceByFile(string bitmapPath)
        {
            // A null or empty path gives null.
            if (string.IsNullOrEmpty(bitmapPath)) return null;

            ////如果是embedded-----"Resources/images/full/3-1.jpg"
            if (bitmapPath.StartsWith("pack://"))
            {
                // Pack URIs skip the existence check and sit outside the try, so a malformed URI
                // throws to the caller.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(bitmapPath));
            }

            ////如果文件路径实在是太长过不了try不了判断文件路径打不开的异常，我记得之前发生过
            if (!System.IO.File.Exists(bitmapPath)) return null;

            try
            {
                // OnLoad caching decodes the whole image at EndInit, so the image does not depend
                // on the stream afterwards.
                MemoryStream ms = new MemoryStream(System.IO.File.ReadAllBytes(bitmapPath));

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
                return bi;
            }
            catch
            {
                // Any read or decode failure gives null rather than an exception.
                return null;
            }
        }

        /// <summary>
        /// 保存图片到本地
        /// </summary>
        /// <param name="source"></param>
        /// <param name="fileName"></param>
        public static void SaveImageSource(ImageSource source, string fileName)
        {
            // The cast throws for image sources that are not bitmaps, such as drawing images;
            // File.Create overwrites an existing file.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)source));
            using (var fileStream = File.Create(fileName))
            {
                encoder.Save(fileStream);
            }
        }

        /// <summary>
        /// 通过文件系统-路径形式加载图片
        /// 实际调用GetImageSourceByBitmap
        /// </summary>
        /// <remarks>需要System.Drawing.Image和System.Drawing.Bitmap存在修改删除共用问题??</remarks>
        /// <param name="bitmapPath"></param>
        /// <returns></returns>
        public static ImageSource GetImageSourceByBitmap(string bitmapPath)
        {
            // A missing file gives null, but load errors from Image.FromFile reach the caller.
            if (!File.Exists(bitmapPath))
                return null;

            // Image.FromFile keeps the file locked while the bitmap is alive; the pixels are
            // copied, so the bitmap is disposed right after.
            using (System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(bitmapPath))
            {
                return GetImageSourceByBitmap(bitmap);
            }
        }


        /// <summary>
        /// System.Drawing.Bitmap转化为ImageSource
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static ImageSource GetImageSourceByBitmap(System.Drawing.Bitmap bitmap)
        {
            try
            {
                if (bitmap == null)
                {
                    return null;
                }

                // GetHbitmap creates a GDI bitmap handle that the caller owns. DeleteObject frees
                // it once CreateBitmapSourceFromHBitmap has copied the pixels; the empty rect and
                // empty options take the whole bitmap at its own size.
                IntPtr hBitmap = bitmap.GetHbitmap();
                System.Windows.Media.ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                  hBitmap, IntPtr.Zero, Int32Rect.Empty,
                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(hBitmap);
                return wpfBitmap;
            }
            catch
            {
                return null;
            }
        }

        //释放内存
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImageByFile(string filename)
        {
            // A missing file gives an empty, uninitialized BitmapImage rather than null.
            System.Windows.Media.Imaging.BitmapImage objImage = new System.Windows.Media.Imaging.BitmapImage();
            if (System.IO.File.Exists(filename))
            {
                objImage.BeginInit();
                objImage.CacheOption = BitmapCacheOption.OnLoad;
                objImage.StreamSource = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filename));
                objImage.EndInit();
                // Freezing makes the loaded image read-only, so other threads can use it.
                objImage.Freeze();
            }
            return objImage;
        }

        /// <summary>
        /// 字节数组转化为BitmapImage
        /// </summary>
        /// <param name="bytearray"></param>
        /// <returns></returns>
        public static BitmapImage ByteArrayToBitmapImage(byte[] bytearray)
        {
            // A null array or undecodable bytes make the constructor or EndInit throw, which is
            // caught and gives null.
            BitmapImage img = null;
            try
            {
                img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = new MemoryStream(bytearray);
                img.EndInit();
            }
            catch
            {
                img = null;
            }
            return img;
        }

        /// <summary>
        /// BitmapImage转化为字节数组
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] BitmapImageToByteArray(BitmapImage bmp)
        {
            // Gives null when the image has no stream source (for example one loaded from a URI),
            // an empty stream, or a read failure.
            byte[] bytearray = null;
            try
            {
                Stream smarket = bmp.StreamSource;
                if (smarket != null && smarket.Length > 0)
                {
                    //设置当前流的位置
                    smarket.Position = 0;
                    using (BinaryReader br = new BinaryReader(smarket, System.Text.Encoding.UTF8, true))
                    {
                        // The reader leaves the image's StreamSource open, so the image stays
                        // usable and can be read again.
                        bytearray = br.ReadBytes((int)smarket.Length);
                    }
                }
            }
            catch
            {
            }
            return bytearray;
        }

        /// <summary>
        /// 元素转化为位图
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ElementToBitMap(FrameworkElement element)
        {
            //计算所需Size
            element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            // Measuring with infinite space yields the element's natural size, and arranging at
            // the origin lays it out there before rendering.
            element.Arrange(new Rect(new System.Windows.Point(), element.DesiredSize));
            //创建绘制图片对象
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)element.DesiredSize.Width,
                (int)element.DesiredSize.Height,
                96d, 96d,
                System.Windows.Media.PixelFormats.Pbgra32);
            //将对应的元素树绘制到位图对象中
            bitmap.Render(element);
            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                //returning Bitmap
                pngEncoder.Save(stream);
                using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(stream))
                {
                    // Copying into a new Bitmap detaches the result from the memory stream, which
                    // a stream-loaded GDI+ bitmap otherwise needs for its lifetime.
                    return new System.Drawing.Bitmap(loaded);
                }
            }
        }

        /// <summary>
        /// 二进制数据转image
        /// </summary>
        /// <param name="bytes">二进制数据</param>
        /// <returns>图片</returns>
        public static Image GetImageByBytes(byte[] bytes)
        {
            Image image = null;
            // A null array throws here, outside any catch.
            // The stream is left open, as the image reads from it for its whole lifetime.
            MemoryStream ms = new MemoryStream(bytes);
            ms.Write(bytes, 0, bytes.Length);
            // The write leaves the position at the end, so it is reset before decoding reads from
            // the start.
            ms.Position = 0;
            // With validation on, data that is not a valid image throws ArgumentException to the
            // caller.
            image = Image.FromStream(ms, true);

            return image;
        }
    }
}
