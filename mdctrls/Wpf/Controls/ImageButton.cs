using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 图标和文字的排列方式
    /// </summary>
    public enum ViewStyle
    {
        /// <summary>图标在左</summary>
        ImageLeft,
        /// <summary>图标在上</summary>
        ImageTop,
        /// <summary>只显示图标（圆角）</summary>
        Vista
    }

    /// <summary>
    /// 鼠标移上时文字是否加下划线
    /// </summary>
    public enum UnderLineStyle
    {
        Show,
        Hide
    }

    /// <summary>
    /// 图标按钮：图标（IconUrl）、文字（Text）或内容（Content）；IsCanSelected 时点击选中，同一容器中的其他可选按钮取消选中
    /// </summary>
    public class ImageButton : Button
    {
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new PropertyMetadata(null));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public static readonly DependencyProperty IconUrlProperty = DependencyProperty.Register("IconUrl", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public ImageSource IconUrl { get { return (ImageSource)GetValue(IconUrlProperty); } set { SetValue(IconUrlProperty, value); } }

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(ImageButton), new PropertyMetadata(double.NaN));

        public double IconWidth { get { return (double)GetValue(IconWidthProperty); } set { SetValue(IconWidthProperty, value); } }

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(ImageButton), new PropertyMetadata(double.NaN));

        public double IconHeight { get { return (double)GetValue(IconHeightProperty); } set { SetValue(IconHeightProperty, value); } }

        /// <summary>
        /// 鼠标移上时显示在底部的图片
        /// </summary>
        public static readonly DependencyProperty ButtomImageUrlProperty = DependencyProperty.Register("ButtomImageUrl", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public ImageSource ButtomImageUrl { get { return (ImageSource)GetValue(ButtomImageUrlProperty); } set { SetValue(ButtomImageUrlProperty, value); } }

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ImageButton), new PropertyMetadata(new CornerRadius()));

        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }

        public static readonly DependencyProperty ViewStyleProperty = DependencyProperty.Register("ViewStyle", typeof(ViewStyle), typeof(ImageButton), new PropertyMetadata(ViewStyle.ImageLeft));

        public ViewStyle ViewStyle { get { return (ViewStyle)GetValue(ViewStyleProperty); } set { SetValue(ViewStyleProperty, value); } }

        public static readonly DependencyProperty MouseOverUnderLineProperty = DependencyProperty.Register("MouseOverUnderLine", typeof(UnderLineStyle), typeof(ImageButton), new PropertyMetadata(UnderLineStyle.Show));

        public UnderLineStyle MouseOverUnderLine { get { return (UnderLineStyle)GetValue(MouseOverUnderLineProperty); } set { SetValue(MouseOverUnderLineProperty, value); } }

        /// <summary>
        /// 鼠标移上时高亮
        /// </summary>
        public static readonly DependencyProperty IsSupportMouseOverSelectedProperty = DependencyProperty.Register("IsSupportMouseOverSelected", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));

        public bool IsSupportMouseOverSelected { get { return (bool)GetValue(IsSupportMouseOverSelectedProperty); } set { SetValue(IsSupportMouseOverSelectedProperty, value); } }

        public static readonly DependencyProperty IsCanSelectedProperty = DependencyProperty.Register("IsCanSelected", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));

        public bool IsCanSelected { get { return (bool)GetValue(IsCanSelectedProperty); } set { SetValue(IsCanSelectedProperty, value); } }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ImageButton), new PropertyMetadata(false));

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>
        /// 鼠标移上时的光标
        /// </summary>
        public static readonly DependencyProperty MouseOverCursorProperty = DependencyProperty.Register("MouseOverCursor", typeof(Cursor), typeof(ImageButton), new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).Cursor = (Cursor)e.NewValue));

        public Cursor MouseOverCursor { get { return (Cursor)GetValue(MouseOverCursorProperty); } set { SetValue(MouseOverCursorProperty, value); } }

        protected override void OnClick()
        {
            if (IsCanSelected)
            {
                Panel panel = Parent as Panel;
                if (panel != null)
                {
                    foreach (UIElement item in panel.Children)
                    {
                        ImageButton button = item as ImageButton;
                        if (button != null && button != this && button.IsCanSelected)
                            button.IsSelected = false;
                    }
                }
                IsSelected = true;
            }
            base.OnClick();
        }
    }

    /// <summary>
    /// 小图标按钮（16×16 图标）
    /// </summary>
    public class SmallIconButton : ImageButton
    {
        static SmallIconButton()
        {
            IconWidthProperty.OverrideMetadata(typeof(SmallIconButton), new PropertyMetadata(16d));
            IconHeightProperty.OverrideMetadata(typeof(SmallIconButton), new PropertyMetadata(16d));
        }
    }
}
