using System.IO;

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
    }
}
