using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 带边框的头像按钮
    /// </summary>
    public class LogoFrame : Button
    {
        static LogoFrame()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LogoFrame), new FrameworkPropertyMetadata(typeof(LogoFrame)));
        }

        public static readonly DependencyProperty IconUrlProperty = DependencyProperty.Register("IconUrl", typeof(ImageSource), typeof(LogoFrame), new PropertyMetadata(null));

        public ImageSource IconUrl { get { return (ImageSource)GetValue(IconUrlProperty); } set { SetValue(IconUrlProperty, value); } }
    }
}
