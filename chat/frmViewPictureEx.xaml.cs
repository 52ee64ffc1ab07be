using System.Windows;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B
{
    /// <summary>
    /// 图片预览: a picture bubble's viewer. Closing only hides it, so the bubble can show it again.
    /// </summary>
    public partial class frmViewPictureEx : BaseWindow
    {
        public frmViewPictureEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the picture, at most as large as the screen.
        /// </summary>
        public void IntializeListImagePath(string path)
        {
            var source = ImageSourceHelper.GetImageSourceByFile(path);
            this.imgView.MaxWidth = SystemParameters.PrimaryScreenWidth * 0.9;
            this.imgView.MaxHeight = SystemParameters.PrimaryScreenHeight * 0.9;
            this.imgView.Source = source;
            this.Title = System.IO.Path.GetFileName(path);
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = Visibility.Collapsed;
        }
    }
}
