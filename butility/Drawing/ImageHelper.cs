using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Galrarix.Drawing
{
    public static class ImageHelper
    {
        /// <summary>
        /// The image in a file, read without keeping the file open; null when there is none.
        /// </summary>
        public static Image GetImageByFile(string path)
        {
            if (!File.Exists(path))
                return null;
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }

        public static byte[] BitmapToByteArray(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
