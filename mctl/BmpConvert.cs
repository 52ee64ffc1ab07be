using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Melvaria
{
    public static class BmpConvert
    {
        /// <summary>
        /// 本程序集 images 目录下的图片 resName，作窗口图标。
        /// </summary>
        public static ImageSource ToIcon(string resName)
        {
            return BitmapFrame.Create(new Uri("pack://application:,,,/mctl;component/images/" + resName));
        }
    }
}
