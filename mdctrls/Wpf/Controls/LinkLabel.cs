using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 链接样式的按钮（显示 Content 文字）
    /// </summary>
    public class LinkLabel : Button
    {
        static LinkLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkLabel), new FrameworkPropertyMetadata(typeof(LinkLabel)));
        }
    }
}
