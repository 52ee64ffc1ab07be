using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Interop.Office.Core
{
	/// <summary>
	/// 图片处理
	/// </summary>
	internal class IMGOperate
	{
		/// <summary>
		/// 把图片缩小到 width×height 以内（保持比例，不放大），以 JPEG 质量 quality 存回原文件
		/// </summary>
		internal void SmallPic(string path, int width, int height, int quality)
		{
			Image src;
			using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
			using (Image img = Image.FromStream(ms))
			{
				src = new Bitmap(img);
			}
			double scale = Math.Min(1.0, Math.Min((double)width / src.Width, (double)height / src.Height));
			using (Bitmap bmp = new Bitmap(Math.Max(1, (int)(src.Width * scale)), Math.Max(1, (int)(src.Height * scale))))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.DrawImage(src, 0, 0, bmp.Width, bmp.Height);
				}
				src.Dispose();
				ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
				EncoderParameters ep = new EncoderParameters(1);
				ep.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
				bmp.Save(path, jpeg, ep);
			}
		}
	}
}
