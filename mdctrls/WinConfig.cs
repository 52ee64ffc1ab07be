using System.Windows.Media;

namespace Galrarix
{
    /// <summary>
    /// 窗体外观：the windows' background colour and skin picture, and the default window icon. The client sets them
    /// at start from the skin (004 LoadConfigInfo) and when the skin is changed; windows read them.
    /// </summary>
    public static class WinConfig
    {
        /// <summary>
        /// 背景色 (the skin's main colour)
        /// </summary>
        public static Brush BackgroundColor { get; private set; } = new SolidColorBrush(Color.FromArgb(255, 168, 120, 0));

        /// <summary>
        /// 背景图 (the skin picture's path)
        /// </summary>
        public static string BackgroundImage { get; private set; }

        /// <summary>
        /// 默认窗体图标
        /// </summary>
        public static ImageSource DefaultIcon { get; set; }

        public static void SetDefaultBackground(Color color, string imagePath)
        {
            BackgroundColor = new SolidColorBrush(color);
            BackgroundImage = imagePath;
        }
    }
}
