using System;
using System.Threading.Tasks;
using System.Windows;
using Galrarix.Wpf.Utility;

namespace Galrarix.B
{
    /// <summary>
    /// 小名片：鼠标停在主面板头像上时显示的头像、名称、帐号、企业与签名
    /// </summary>
    public partial class frmPersonSmallCard : Window
    {
        public frmPersonSmallCard()
        {
            InitializeComponent();
        }

        public void LoadUserInfo(int userId)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    UserObj user = User.GetInfo(userId);
                    string logopath = ImageUtility.GetUserLogoPath(userId, user.CompID);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        imgLogo.Source = ImageSourceHelper.GetImageSourceByFile(logopath);
                        txtName.Text = user.ViewName;
                        txtMelvaria.Text = user.MelvariaNumber;
                        txtCompany.Text = user.CompanyName;
                        txtSignature.Text = user.Signature;
                    }));
                }
                catch (Exception)
                {
                }
            });
        }

        public void SetHide()
        {
            this.Hide();
        }
    }
}
