/*
 * Shows a read-only person card. A background task fetches the user and the user's company, then
 * fills the text fields on the UI thread through the Dispatcher.
 */
using System;
using System.Windows; 
using System.Windows.Controls; 
using System.Threading.Tasks;

namespace Galrarix.B
{
    public partial class ucPersonBigCardShow 
    { 
        public ucPersonBigCardShow()
        {
            InitializeComponent();
        }

        public void LoadUserInfo(int userid)
        {
            Task.Factory.StartNew(delegate()
            {
                UserObj muobj = User.GetInfo(userid, DataLevel.Level2);
                // If the user lookup returns null, the fields are left untouched.
                if (muobj != null)
                {
                    CompanyObj Cominfo = Company.GetInfo(muobj.CompID, DataLevel.Level2);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txtAddress.Text = muobj.Address;
                        // If there is no company record, the company name is shown blank.
                        txtCompName.Text = Cominfo != null ? Cominfo.Name : "";
                        txtEmail.Text = muobj.Email;
                        txtLocation.Text = muobj.Province + " " + muobj.City + " " + muobj.District;
                        txtMelvaria.Text = muobj.MelvariaNumber;
                        txtPhone.Text = muobj.Phone;
                        txtRealName.Text = muobj.RealName;
                        txtSex.Text = muobj.Sex;
                    }));
                }
            });
        }
    }
}
