/*
 * A list item that shows a user's logo, number and company name. The overload that takes a UserObj
 * looks up the logo path and company name on a background task. It then switches to the UI thread
 * to set the logo brush, store the user object in Tag and fill in the text fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrarix.B;
using Galrarix.Wpf.Utility;
using System.Threading.Tasks;
using Galrarix.B.DB;


namespace Galrarix.B
{
    /// <summary>
    /// ucChooseItem.xaml 的交互逻辑
    /// </summary>
    public partial class ucChooseItem : ListBoxItem
    {
        public ucChooseItem()
        {
            InitializeComponent();
        }

        public ucChooseItem(Galrarix.B.UserObj obj)
        {
            InitializeComponent();
            Task.Factory.StartNew(() =>
            {
                string logopath = ImageUtility.GetUserLogoPath(obj.ID, obj.CompID);
                string CompName = "";
                // A CompID of 0 or less skips the company lookup and shows the personal-account
                // label instead.
                if (obj.CompID > 0)
                {
                    CompName = Galrarix.B.Company.GetInfo(obj.CompID, DataLevel.Level1).Name;
                }
                else
                {
                    CompName = "个人帐号";
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.logoFrame.Background = new ImageBrush(ImageSourceHelper.GetImageSourceByFile(logopath));
                    // Keeping the UserObj in Tag lets whoever handles this item get the user back
                    // from it.
                    this.Tag = obj;
                    if (obj!=null)
                    {
                        this.txtUserMelvaria .Text = obj.MelvariaNumber;
                        this.txtComp.Text = CompName;
                    }
                }));
            });
        }
    }
}
