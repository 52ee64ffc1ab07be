/*
 * A WPF user control that exposes a CornerRadius dependency property, which defaults to 5 on every
 * corner, and is styled by a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ComboBoxEx.xaml
    /// </summary>
    public partial class ComboBoxEx : UserControl
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ComboBoxEx), new PropertyMetadata(new CornerRadius(5), OnPropertyChanged));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        static ComboBoxEx()
        {
            // Without this override, WPF looks up the default style keyed to UserControl instead
            // of the one keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxEx), new FrameworkPropertyMetadata(typeof(ComboBoxEx)));
        }

        protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(e.Property, e.NewValue);
        }

        public ComboBoxEx()
        {
            // Loads the paired XAML markup into this instance.
            InitializeComponent();
        }
    }
}
