using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 文字控件：点击文字时执行 TextClickCommand
    /// </summary>
    public class SmallIconTextControlV : Control
    {
        static SmallIconTextControlV()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallIconTextControlV), new FrameworkPropertyMetadata(typeof(SmallIconTextControlV)));
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SmallIconTextControlV), new PropertyMetadata(null));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public static readonly DependencyProperty TextClickCommandProperty = DependencyProperty.Register("TextClickCommand", typeof(ICommand), typeof(SmallIconTextControlV), new PropertyMetadata(null));

        public ICommand TextClickCommand { get { return (ICommand)GetValue(TextClickCommandProperty); } set { SetValue(TextClickCommandProperty, value); } }

        public static readonly DependencyProperty TextFontWeightProperty = DependencyProperty.Register("TextFontWeight", typeof(FontWeight), typeof(SmallIconTextControlV), new PropertyMetadata(FontWeights.Normal));

        public FontWeight TextFontWeight { get { return (FontWeight)GetValue(TextFontWeightProperty); } set { SetValue(TextFontWeightProperty, value); } }

        public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.Register("TextForeground", typeof(Brush), typeof(SmallIconTextControlV), new PropertyMetadata(Brushes.Black));

        public Brush TextForeground { get { return (Brush)GetValue(TextForegroundProperty); } set { SetValue(TextForegroundProperty, value); } }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ICommand command = TextClickCommand;
            if (command != null && command.CanExecute(Text))
                command.Execute(Text);
        }
    }
}
