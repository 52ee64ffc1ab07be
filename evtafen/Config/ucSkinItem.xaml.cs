/*
 * One skin thumbnail that keeps its image's full path; clicking the image stores the file name as
 * the user's skin, applies the main skin, then raises the background-change event with the full
 * path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Galrarix.B.Config
{
    /// <summary>
    /// ucSkinItem.xaml 的交互逻辑
    /// </summary>
    public partial class ucSkinItem : UserControl
    {
        string skinkey = "";
        public ucSkinItem(string path)
        {
            InitializeComponent();
            skinkey = path;
            this.imgSkin.Source = new BitmapImage(new Uri(path));
        }

        private void imgSkin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps the text after the last backslash, so C:\app\skin\blue.png is stored as
            // blue.png, the value frmSkin compares against.
            UserSysConfig.SaveSkinConfig(skinkey.Substring(skinkey.LastIndexOf('\\') + 1));

            Galrarix.B.Config.Skin.SetMainSkin();
            Galrarix.B.CommonDeleteEvent.ESetChangeBackground(skinkey); 

        }

    }
}
