/*
 * Defines a list box item whose static constructor makes it take its default style from a style
 * keyed to its own type, not ListBoxItem's.
 */
namespace Galrarix.B
{
    #region NamespaceRef
    using System.Windows;
    using System.Windows.Controls;
    #endregion

    public class ucListBoxItem : ListBoxItem
    {
        static ucListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ucListBoxItem), new FrameworkPropertyMetadata(typeof(ucListBoxItem)));
        }
    }
}
