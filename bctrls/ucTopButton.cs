/*
 * Defines a button with a bindable IsSelected flag, whose look comes from a style keyed to this
 * button type rather than Button's.
 */
namespace Galrarix.B
{
    #region NamespaceRef
    using System.Windows;
    using System.Windows.Controls;
    #endregion

    public class ucTopButton : Button
    {
        /// <summary>
        /// IsSelected defaults to true, so a new button counts as selected until a binding, style
        /// or caller sets it false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
             "IsSelected", typeof(bool), typeof(ucTopButton), new PropertyMetadata(true, OnPropertyChanged));

        static ucTopButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ucTopButton), new FrameworkPropertyMetadata(typeof(ucTopButton)));
        }

        protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(e.Property, e.NewValue);
        }

        #region PropertyRef
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion
    }
}
