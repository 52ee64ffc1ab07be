using System.Linq;
using System.Windows;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 选择所在地: province, city and district, opened under the element it fills (PlaceElement). OK reports each
    /// part through changecity, type 0 the province, 1 the city, 2 the district.
    /// </summary>
    public partial class frmChoiceArea : BaseWindow
    {
        public delegate void ChangeCity(string name, int type);
        public event ChangeCity changecity;

        public frmChoiceArea(string province, string city, string district)
        {
            InitializeComponent();
            this.txtProvince.Text = province;
            this.txtCity.Text = city;
            this.txtDistrict.Text = district;
        }

        /// <summary>
        /// 定位元素: the window opens below it.
        /// </summary>
        public UIElement PlaceElement { get; set; }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement place = this.PlaceElement as FrameworkElement;
            if (place != null && PresentationSource.FromVisual(place) != null)
            {
                Point point = place.PointToScreen(new Point(0, place.ActualHeight));
                this.Left = point.X;
                this.Top = point.Y;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string province = this.txtProvince.Text.Trim();
            if (changecity != null)
            {
                changecity(province, 0);
                // 香港, 澳门, 台湾, 钓鱼岛 and 海外 are the province alone: the card keeps only that part
                if (!new[] { "香港", "澳门", "台湾", "钓鱼岛", "海外" }.Any(province.Contains))
                {
                    changecity(this.txtCity.Text.Trim(), 1);
                    changecity(this.txtDistrict.Text.Trim(), 2);
                }
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
