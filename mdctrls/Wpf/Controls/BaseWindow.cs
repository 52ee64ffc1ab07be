using System.Windows;
using System.Windows.Controls.Primitives;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 所有窗体的基类：标准窗体外框，另有换肤按钮（SkinButtonClick 有处理程序时显示）和停止调整大小（IsStopResize）
    /// </summary>
    public class BaseWindow : Window
    {
        static BaseWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        /// <summary>
        /// 窗体元素偏移（自绘外框用；标准外框下不起作用）
        /// </summary>
        public static readonly DependencyProperty eleOffsetProperty = DependencyProperty.Register("eleOffset", typeof(Thickness), typeof(BaseWindow), new PropertyMetadata(new Thickness()));

        public Thickness eleOffset { get { return (Thickness)GetValue(eleOffsetProperty); } set { SetValue(eleOffsetProperty, value); } }

        /// <summary>
        /// 换肤按钮是否显示
        /// </summary>
        public static readonly DependencyProperty SkinButtonVisibilityProperty = DependencyProperty.Register("SkinButtonVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Collapsed));

        public Visibility SkinButtonVisibility { get { return (Visibility)GetValue(SkinButtonVisibilityProperty); } set { SetValue(SkinButtonVisibilityProperty, value); } }

        public static readonly RoutedEvent SkinButtonClickEvent = EventManager.RegisterRoutedEvent("SkinButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseWindow));

        /// <summary>
        /// 点击换肤按钮
        /// </summary>
        public event RoutedEventHandler SkinButtonClick
        {
            add { AddHandler(SkinButtonClickEvent, value); SkinButtonVisibility = Visibility.Visible; }
            remove { RemoveHandler(SkinButtonClickEvent, value); }
        }

        private ResizeMode resizeMode = ResizeMode.CanResize;
        private bool isStopResize;

        /// <summary>
        /// 停止调整大小（停靠隐藏时），取消后恢复原来的 ResizeMode
        /// </summary>
        public bool IsStopResize
        {
            get { return isStopResize; }
            set
            {
                if (value == isStopResize)
                    return;
                isStopResize = value;
                if (value)
                {
                    resizeMode = ResizeMode;
                    ResizeMode = ResizeMode.NoResize;
                }
                else
                {
                    ResizeMode = resizeMode;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase skin = GetTemplateChild("PART_SkinButton") as ButtonBase;
            if (skin != null)
                skin.Click += (s, e) => RaiseEvent(new RoutedEventArgs(SkinButtonClickEvent, this));
        }
    }
}
