using System;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 屏幕 DPI：DpiX 为相对 96 DPI 的横向缩放比例，GetDpi 后有效
    /// </summary>
    public static class Win32
    {
        public static double DpiX = 1d;

        /// <summary>
        /// 读取屏幕 DPI
        /// </summary>
        public static void GetDpi()
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                DpiX = g.DpiX / 96d;
            }
        }
    }
}
