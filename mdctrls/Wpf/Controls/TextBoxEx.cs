using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Galrarix.Wpf.Utility;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 带左侧图标和右侧图片按钮的文本框；图片地址为相对程序（pack://application）或绝对地址
    /// </summary>
    public class TextBoxEx : TextBox
    {
        static TextBoxEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxEx), new FrameworkPropertyMetadata(typeof(TextBoxEx)));
        }

        public static readonly DependencyProperty LeftImageUrlProperty = DependencyProperty.Register("LeftImageUrl", typeof(string), typeof(TextBoxEx), new PropertyMetadata(null, (d, e) => ((TextBoxEx)d).SetImage("PART_LeftImage", (string)e.NewValue)));

        public string LeftImageUrl { get { return (string)GetValue(LeftImageUrlProperty); } set { SetValue(LeftImageUrlProperty, value); } }

        public static readonly DependencyProperty RightImageUrlProperty = DependencyProperty.Register("RightImageUrl", typeof(string), typeof(TextBoxEx), new PropertyMetadata(null, (d, e) => ((TextBoxEx)d).SetImage("PART_RightImage", (string)e.NewValue)));

        public string RightImageUrl { get { return (string)GetValue(RightImageUrlProperty); } set { SetValue(RightImageUrlProperty, value); } }

        public static readonly RoutedEvent RightImageButtonClickEvent = EventManager.RegisterRoutedEvent("RightImageButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBoxEx));

        /// <summary>
        /// 点击右侧图片按钮
        /// </summary>
        public event RoutedEventHandler RightImageButtonClick
        {
            add { AddHandler(RightImageButtonClickEvent, value); }
            remove { RemoveHandler(RightImageButtonClickEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetImage("PART_LeftImage", LeftImageUrl);
            SetImage("PART_RightImage", RightImageUrl);
            ButtonBase button = GetTemplateChild("PART_RightButton") as ButtonBase;
            if (button != null)
                button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(RightImageButtonClickEvent, this));
        }

        private void SetImage(string part, string url)
        {
            Image image = GetTemplateChild(part) as Image;
            if (image == null)
                return;
            ImageSource source = null;
            if (!string.IsNullOrEmpty(url))
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                    source = ImageSourceHelper.GetImageSourceByFile(url);
                else
                    source = new BitmapImage(new Uri("pack://application:,,,/" + url.TrimStart('/')));
            }
            image.Source = source;
            image.Visibility = source == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
