using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galrarix
{
    /// <summary>
    /// 主色调分析：a picture's most frequent colours (004 LoadConfigInfo takes the skin's first one as the windows'
    /// background colour).
    /// </summary>
    public static class Statistics
    {
        public class PrincipalColor
        {
            /// <summary>
            /// ARGB
            /// </summary>
            public int Color;
        }

        /// <summary>
        /// The picture's count most frequent colours, the most frequent first. Pixels whose channels fall in the same
        /// band of width step count as one colour, the mean of those pixels. A picture that isn't there has none.
        /// </summary>
        public static List<PrincipalColor> PrincipalColorAnalysis(string imagePath, int count, int step)
        {
            List<PrincipalColor> colors = new List<PrincipalColor>();
            if (!File.Exists(imagePath))
            {
                return colors;
            }
            BitmapSource image = new FormatConvertedBitmap(BitmapFrame.Create(new Uri(imagePath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad), PixelFormats.Bgra32, null, 0);
            byte[] pixels = new byte[image.PixelWidth * image.PixelHeight * 4];
            image.CopyPixels(pixels, image.PixelWidth * 4, 0);

            // band -> pixel count, sums of A, R, G, B
            Dictionary<int, long[]> bands = new Dictionary<int, long[]>();
            for (int i = 0; i < pixels.Length; i += 4)
            {
                int key = (pixels[i + 2] / step) << 16 | (pixels[i + 1] / step) << 8 | pixels[i] / step;
                long[] sum;
                if (!bands.TryGetValue(key, out sum))
                {
                    bands[key] = sum = new long[5];
                }
                sum[0]++;
                sum[1] += pixels[i + 3];
                sum[2] += pixels[i + 2];
                sum[3] += pixels[i + 1];
                sum[4] += pixels[i];
            }
            foreach (long[] sum in bands.Values.OrderByDescending(s => s[0]).Take(count))
            {
                colors.Add(new PrincipalColor { Color = (int)(sum[1] / sum[0] << 24 | sum[2] / sum[0] << 16 | sum[3] / sum[0] << 8 | sum[4] / sum[0]) });
            }
            return colors;
        }

        public static Color IntToColor(int color)
        {
            return Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
        }
    }
}
