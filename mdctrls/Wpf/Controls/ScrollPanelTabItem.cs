/*
 * A RadioButton whose only behaviour is pointing its default style key at its own type, so a theme
 * style for ScrollPanelTabItem applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.Wpf.Controls
{
    public class ScrollPanelTabItem : RadioButton
    {
        static ScrollPanelTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollPanelTabItem), new FrameworkPropertyMetadata(typeof(ScrollPanelTabItem)));
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(e.Property, e.NewValue);
        }
    }
}
