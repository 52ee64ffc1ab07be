/*
 * Overlays an 18×18 notification image near the top-right corner of the adorned element, and lets
 * callers show or hide it while the adorner stays attached. The image sits in a canvas that is the
 * adorner's only visual child, and the visual-collection overrides expose that child to WPF.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Galrarix.Wpf.Utility;

namespace Galrarix.Wpf.Controls
{
    public class NotifyAdorner : Adorner
    {
        /// <summary>
        /// Parents the canvas to this adorner; VisualChildrenCount and GetVisualChild report it as
        /// the only child, and without them WPF would not render it.
        /// </summary>
        private VisualCollection _visuals;

        private Canvas _grid;
        private Image _image;

        public NotifyAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            _visuals = new VisualCollection(this);

            _image = new Image();
            _image.Width = 18;
            _image.Height = 18;
            _image.Source = Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/dortenix;component/images/Notify.png");

            _grid = new Canvas();
            _grid.Children.Add(_image);
            this._visuals.Add(_grid);
        }

        public void ShowAdorner()
        {
            this._image.Visibility = Visibility.Visible;
        }
        public void HideAdorner()
        {
            // Hidden keeps the image's place in layout, so toggling it does not shift anything.
            this._image.Visibility = Visibility.Hidden;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return _visuals.Count;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _grid.Arrange(new Rect(finalSize));
            // Example: at width 100 the left margin is 87.5, so the 18-wide image reaches 105.5.
            // It overhangs the right edge by 5.5 and the top by 5.
            this._image.Margin = new Thickness(finalSize.Width - 6d - 6.5d, -5d, 0d, 0d);
            return base.ArrangeOverride(finalSize);
        }
    }
}
