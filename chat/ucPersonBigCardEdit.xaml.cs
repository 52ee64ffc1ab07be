/*
 * Lets a user edit a person card's real name, sex, signature, address and area, and saves the
 * changes to a web API. LoadUserInfo fetches the user and company on a background task and hands
 * the values to the UI thread through the Dispatcher. Area text is kept as space-separated
 * "province city district". FrmArea_changecity rewrites one segment of that text when the area
 * picker reports a choice, and btnSave_Click splits the same text back into fields before posting.
 * The SetChange event tells the host how editing ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows; 
using System.Windows.Controls; 
using Galrarix.Net; 
using System.Web;
using System.Windows.Input;
using System.Web.Security; 
using System.Windows.Media.Animation;
using System.Threading.Tasks;

namespace Galrarix.B
{
    public partial class ucPersonBigCardEdit 
    {
        /// <summary>
        /// Raised as (true,true) after a successful save, (true,false) after a failed save, and
        /// (false,false) on cancel.
        /// </summary>
        public delegate void ChangeUserInfo(bool ischange,bool failorsuccess); 
        /// <summary>
        /// Set by LoadUserInfo and read again when the area picker is opened.
        /// </summary>
        int edituserid;
        public ucPersonBigCardEdit()
        {
            InitializeComponent();
        } 
        public void LoadUserInfo(int userid)
        {
            edituserid = userid;
            // The lookups run off the UI thread, so every control write goes through
            // Dispatcher.Invoke. If the user lookup returns null, nothing is shown.
            Task.Factory.StartNew(delegate()
            {
                UserObj muobj = User.GetInfo(userid, DataLevel.Level2);
                CompanyObj comobj = null;
                if (muobj != null)
                {
                    comobj = Company.GetInfo(muobj.CompID, DataLevel.Level2);
                }
                if (comobj != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txtCompName.Text = comobj.Name;
                    }));
                }
                if (muobj != null)
                { 
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetShowInfo(muobj);
                    })); 
                }
            });
        }
        private void SetShowInfo(UserObj muobj)
        {
            txtAddress.Text = muobj.Address; 
            // The company name is display-only here, and btnSave_Click never posts it.
            txtCompName.IsReadOnly = true;
            txtSign.Text = muobj.Signature; 
          
            // Joining with single spaces gives the segment layout that the split calls elsewhere
            // in this class rely on.
            txtArea.Text = muobj.Province + " " + muobj.City + " " + muobj.District;
            txtRealName.Text = muobj.RealName;
            txtSex.Text = muobj.Sex; 
        }
       
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }
        


        //改变城市显示
        void FrmArea_changecity(string name, int type)
        {
            String[] areastr = txtArea.Text.Split(new char[] { ' ' }); 
            // Type 0, 1 or 2 selects the province, city or district segment. Any other type leaves
            // the segments unchanged.
            switch (type)
            {
                case 0:
                    areastr[0] = name;
                    break;
                case 1:
                    areastr[1] = name;
                    break;
                case 2:
                    areastr[2] = name;
                    break;
            }
            // If the province contains one of these listed names, the text is reduced to the
            // province alone.
            if (areastr[0].Contains("香港") || areastr[0].Contains("澳门") || areastr[0].Contains("台湾") || areastr[0].Contains("钓鱼岛") || areastr[0].Contains("海外"))
            {
                txtArea.Text = areastr[0]; 
            }
            else
            {               
                // A trailing space leaves an empty slot for the next level. For example, "A " with
                // type 1 and name "X" becomes "A X ", which splits into three segments; then type
                // 2 with "Y" gives "A X Y".
                if (areastr.Length < 3)
                {
                    switch (type)
                    {
                        case 0:
                            txtArea.Text = ((string)areastr[0]) + " ";
                            break;
                        case 1:
                            txtArea.Text = ((string)areastr[0]) + " " + ((string)areastr[1]) + " ";
                            break;
                    } 
                }
                else
                {
                    // With three segments, picking a province keeps the existing city and
                    // district.
                    txtArea.Text = ((string)areastr[0]) + " " + ((string)areastr[1]) + " " + ((string)areastr[2]);
                } 
            }
           
        }

        private void cbSex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
             ComboBoxItem SelectedItem = (ComboBoxItem)cbSex.SelectedItem;
             txtSex.Text = SelectedItem.Content.ToString();
        }

        public event ChangeUserInfo SetChange;

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtRealName.Text.Trim()))
            {
                MessageBoxEx.Show("姓名不能为空!");
                return;
            }
            if (string.IsNullOrEmpty(txtArea.Text.Trim()))
            {
                MessageBoxEx.Show("请选择所在地");
                return;
            } 
             // "A " splits into ["A",""], so city and district are posted as empty strings.
             string[] areastr = txtArea.Text.Split(new char[] { ' ' });
                string defprov = areastr[0];
                string defcity = "";
                string defdistrict = "";
                if (areastr.Length > 1)
                {
                    defcity = areastr[1];
                    defdistrict = areastr.Length > 2 ? areastr[2] : "";
                }

                Dictionary<string, string> key = new Dictionary<string, string>();
                key.Add("Signature", txtSign.Text);  
                key.Add("Sex", txtSex.Text);
                key.Add("Province", defprov);
                key.Add("City", defcity);
                key.Add("District", defdistrict);
                key.Add("Address", txtAddress.Text.Trim());
                key.Add("RealName", txtRealName.Text.Trim());
                // The post runs on the UI thread and uses the logged-in user's id, not edituserid.
                Dictionary<string, object> msdict = Galrarix.Net.WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IEditUserInfo + "?id=" + UserConfig.LoginUserID, key).GetList();

                // An empty response or any State other than "1" takes the failure branch.
                if (msdict.Count > 0 && Galrarix.MdConvert.ToString(msdict["State"], "") == "1")
                {
                    // The form reloads from the server on a background task, while the success box
                    // and notifications below run without waiting for it.
                    Task.Factory.StartNew(delegate()
                    {
                        UserObj muobj = Galrarix.B.User.GetInfo(UserConfig.LoginUserID, DataLevel.Level2,true);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            SetShowInfo(muobj);
                        }));
                    });
                    
                     MessageBoxEx.Show("更改信息成功!");
                     if (SetChange != null)
                     {
                         SetChange(true,true);
                     } 
                     // Besides the local SetChange event, this raises an application-wide
                     // user-info-changed notification.
                     Galrarix.B.CommonDeleteEvent.ESetChangeUserInfo();
                }
                else
                {
                      object message;
                      // If the response has no "Message" key, message stays null.
                      msdict.TryGetValue("Message", out message);
                      MessageBoxEx.Show(Galrarix.MdConvert.ToString(message, ""), null, MessageBoxButton.OK, MessageBoxImage.Error);
                       if (SetChange != null)
                       {
                         SetChange(true,false);
                       } 
                }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (SetChange != null)
            {
                SetChange(false,false);
            } 
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Fetches a fresh user object and overwrites its area from the current text. With
            // fewer than three segments, city and district are blanked so the picker starts from
            // the province alone.
            UserObj uobj =  Galrarix.B.User.GetInfo(edituserid, DataLevel.Level2);
            string[] areastr = txtArea.Text.Split(new char[] { ' ' });
            uobj.Province = areastr[0];
            if (areastr.Length < 3)
            {
                uobj.City = "";
                uobj.District = ""; 
            }
            else
            {
                uobj.City = areastr[1];
                uobj.District = areastr[2]; 
            } 
           frmChoiceArea frmArea = new frmChoiceArea(uobj.Province, uobj.City, uobj.District);
            // Choices made in the non-modal picker flow back through FrmArea_changecity.
            frmArea.changecity += new frmChoiceArea.ChangeCity(FrmArea_changecity);
            frmArea.PlaceElement = txtArea;
            frmArea.Show(); 
        } 
    }
}
