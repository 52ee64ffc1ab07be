using System.IO;
using System.Windows;
using System.Windows.Media;
using Galrarix.Wpf.Utility;

namespace Galrarix.B.Config
{
    /// <summary>
    /// 皮肤: the user's skin (md_userconfig.Skin, a file name in the skin folder) made the windows' background
    /// picture (WinConfig).
    /// </summary>
    public static class Skin
    {
        /// <summary>
        /// Applies the saved skin; with none saved, or its file gone, the background stays as it is.
        /// </summary>
        public static void SetMainSkin()
        {
            string skin = UserSysConfig.GetUserSkinConfig();
            string path = MdUtility.StartupPath + @"skin\" + skin;
            if (skin != "" && File.Exists(path))
            {
                WinConfig.SetDefaultBackground(((System.Windows.Media.SolidColorBrush)WinConfig.BackgroundColor).Color, path);
            }
        }

        /// <summary>
        /// 窗体背景换为皮肤图片：skin 为图片的完整路径，空时为当前皮肤（WinConfig.BackgroundImage）
        /// </summary>
        public static void SetWindowBackground(Window window, string skin)
        {
            string path = string.IsNullOrEmpty(skin) ? WinConfig.BackgroundImage : skin;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                window.Background = new ImageBrush(ImageSourceHelper.GetBitmapImageByFile(path));
            }
        }
    }
}
