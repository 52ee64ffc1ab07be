/*
 * Runs a WPF dialog that either adds a member to an organization unit or edits an existing member,
 * depending on which constructor is used. A nonzero userId selects edit mode. On load, a
 * background task reads the user's data and department name and writes them into the form through
 * the Dispatcher, then fills the department name and company number in both modes. The save button
 * validates the form, calls the add or edit service, and broadcasts the change. The public-name
 * grid row, held in the shared row field, is taken out of and put back into the grid as the public
 * radio buttons change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
namespace Galrarix.B
{
    /// <summary>
    /// frmAddOrgPerson.xaml 的交互逻辑
    /// </summary>
    public partial class frmAddOrgPerson : BaseWindow
    {
        /// <summary>
        /// Department the member is saved under; it is set by the add constructor, by the load task
        /// in edit mode, or by the department picker.
        /// </summary>
        int orgId=0;

        /// <summary>
        /// Keeps a reference to the public-name row so it can be put back into the grid after being
        /// removed.
        /// </summary>
        RowDefinition row;
        string orgName = "";
        /// <summary>
        /// Loading window; it is created and closed on the UI thread from inside the background
        /// task.
        /// </summary>
        frmWait wait ;

        public frmAddOrgPerson(int orgid,string orgname)
        {
            InitializeComponent();
            orgId = orgid;
            orgName = orgname;
            // The reference must be captured before the row is removed, because the removed row is
            // then reachable only through this field.
            row = rowp;
            txtPublicName.Visibility = Visibility.Collapsed;
            rdoNo.IsChecked = true;
            rdoMan.IsChecked = true;
            // Add mode starts as not public, so the public-name row is taken out of the layout.
            grid.RowDefinitions.Remove(row);

        }
        int userId=0;
        /// <summary>
        /// Edit-mode constructor; radio defaults and row removal are left to the load task, which
        /// bases them on the stored user.
        /// </summary>
        public frmAddOrgPerson(int userid)
        {
            InitializeComponent();
            userId = userid;
            row = rowp;
        }



        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Service calls run on a pool thread; every control access goes through
            // Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                if (userId != 0)
                {
                    try
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            wait = new frmWait("正在加载数据...");
                            wait.Owner = this;
                            wait.Show();
                        }));

                        var userinfo = User.GetUserInfoByID(userId);
                        if (userinfo == null)
                        {
                            // Returning here leaves the whole task, so the finally still closes
                            // the wait window but the department name and company number below are
                            // never filled.
                            return;
                        }
                        orgId = userinfo.OrgGroupID;
                        var listgroup = CompanyGroup.GetWholeList();
                        // If the user's group is not in the list, orgName stays empty, since the
                        // edit constructor does not set it.
                        if (listgroup.Find(x => x.ID == orgId) != null)
                        {
                            orgName = listgroup.Find(x => x.ID == orgId).Name;
                        }

                        Dispatcher.Invoke(new Action(() =>
                    {
                        txtMemberMelvaria.Text = userinfo.MelvariaNumber;
                        txtMemberMelvaria.IsEnabled = false;
                        txtEmail.Text = userinfo.Email;
                        txtDuty.Text = userinfo.Duty;
                        txtTel.Text = userinfo.Tel;
                        txtPhone.Text = userinfo.Phone;
                        txtMemberRealName.Text = userinfo.RealName;
                        // Any stored sex other than the two literals leaves both buttons
                        // unchecked, and the check below then defaults to the first.
                        rdoMan.IsChecked = userinfo.Sex == "男";
                        rdoWoman.IsChecked = userinfo.Sex == "女";
                        if (rdoMan.IsChecked == false && rdoWoman.IsChecked == false)
                        {
                            rdoMan.IsChecked = true;
                        }
                        if (userinfo.PublicState == 1)
                        {
                            rdoYes.IsChecked = true;
                            txtPublicName.Visibility = Visibility.Visible;
                            txtPublicName.Text = userinfo.PublicName;
                        }
                        else
                        {
                            txtPublicName.Visibility = Visibility.Collapsed;
                            rdoNo.IsChecked = true;
                            // Row removal happens only for non-public users; for public users the
                            // row was never removed in edit mode, so it stays.
                            grid.RowDefinitions.Remove(row);
                        }
                        // Continuous adding makes no sense when editing one user, so the checkbox
                        // is hidden.
                        chkContaniuAdd.Visibility = Visibility.Hidden;
                        btnAdd.Content = "保存";
                    }));
                    }
                    catch (Exception ee)
                    {

                    }
                    finally
                    {
                        // The finally block closes the wait window after success, an early return
                        // or a swallowed exception; after an exception, execution still continues
                        // to the company lookup.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (wait != null)
                            {
                                wait.Close();
                            }
                        }));
                    }
                }


                // Runs in both modes and supplies the company number shown after the member
                // account.
                var mdtnumber = Company.GetCompanyCard(UserConfig.LoginCompanyID).MelvariaNumber;
                Dispatcher.Invoke(new Action(() =>
                {
                    txtOrgName.Text = orgName;
                    txtCompMelvaria.Text = "@" + mdtnumber;
                }));
                
            });
        }

        /// <summary>
        /// Resets only account, email, real name and gender, so duty, phones, public settings and
        /// the chosen department carry over to the next member.
        /// </summary>
        void ClearData()
        {
            txtMemberMelvaria.Text = "";
            txtEmail.Text = "";
            txtMemberRealName.Text = "";
            if(rdoWoman.IsChecked==true)
            {
                rdoMan.IsChecked = true;
                rdoWoman.IsChecked = false;
            }                      
        }
        /// <summary>
        /// Accepts a letter followed by at least one letter or digit, so the minimum length is two:
        /// "a1" passes, while "a" and "1a" fail.
        /// </summary>
        static  public bool IsCotainChinese(string input)
        {
            return new Regex("^[A-Za-z]{1,}[A-Za-z0-9]+$").IsMatch(input);
        }
        /// <summary>
        /// In add mode this creates a member, and in edit mode it updates one, after the same
        /// permission check and field validation.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!User.IsHasAuthority("Q78"))
            {
                MessageBoxEx.Show("对不起,您没有该权限!", "修改企业信息");
                return;
            }
            // Validation order decides which message appears first; duty and landline are
            // optional.
            if (string.IsNullOrEmpty(txtMemberMelvaria.Text.Trim()))
            {
                MessageBoxEx.Show("请输入成员账号！", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (!IsCotainChinese(txtMemberMelvaria.Text.Trim()))
            {
                MessageBoxEx.Show("成员帐号格式不正确,帐号只能以英文字母开头与数字组成!", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtMemberRealName.Text.Trim()))
            {
                MessageBoxEx.Show("请输入成员真实姓名！", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
            {
                MessageBoxEx.Show("请输入成员邮箱！", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtPhone.Text.Trim()))
            {
                MessageBoxEx.Show("请输入成员手机号！", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A public name is required only when the member is marked public.
            if (rdoYes.IsChecked==true && string.IsNullOrEmpty(txtPublicName.Text.Trim()))
            {
                MessageBoxEx.Show("请输入成员公开名称！", "组织架构", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string str = "";
            bool ispublic = false;
            string publicname = "";

            if (rdoYes.IsChecked == true)
            {
                ispublic = true;
                // The public name is passed as typed, without trimming, unlike the other fields.
                publicname = txtPublicName.Text;
            }
            if (userId == 0)
            {
                UserObj temp =null;
                // AddOrgMember reports success as its return value, gives back the created user in
                // temp, and gives back a message for either outcome in str.
                if (User.AddOrgMember(orgId, txtMemberMelvaria.Text.Trim(), txtMemberRealName.Text.Trim(),
                    rdoMan.IsChecked == true ? "男" : "女", txtEmail.Text.Trim(), txtDuty.Text.Trim(),
                    txtPhone.Text.Trim(), txtTel.Text.Trim(), ispublic, publicname,out temp, out str))
                {
                    // Notifies listeners of the new member before the success message is shown.
                    CommonDeleteEvent.ESetChangeCompMember(temp, ActionType.Add);
                    MessageBoxEx.Show(str, "组织架构-添加成员", MessageBoxButton.OK, MessageBoxImage.Information);
                    if(chkContaniuAdd.IsChecked==true)
                    {
                        ClearData();
                    }
                    else
                    {
                        this.Close();
                    }
                   
                }
                 else MessageBoxEx.Show(str, "组织架构-添加成员", MessageBoxButton.OK, MessageBoxImage.Error);
               
                return;
            }
            else
            {
                // The account is not passed in edit mode, because its field is disabled; orgId is
                // passed so a department picked in the dialog moves the member.
                if (User.EditOrgMember(userId, txtEmail.Text.Trim(), rdoMan.IsChecked == true ? "男" : "女", txtMemberRealName.Text.Trim(),
                    txtDuty.Text.Trim(), txtPhone.Text.Trim(), txtTel.Text.Trim(), orgId,
                    ispublic,publicname, out str))
                {
                    // Re-reads the user so listeners receive the updated record.
                    CommonDeleteEvent.ESetChangeCompMember(User.GetUserInfoByID(userId), ActionType.Update);
                    MessageBoxEx.Show(str, null, MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                }
                 else MessageBoxEx.Show(str, "组织架构-修改成员", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false lets a caller using ShowDialog see the cancel.
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Opens the department picker; the selection replaces both the id used for saving and the
        /// displayed name only when the picker returns true.
        /// </summary>
        private void txtOrgName_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var frm = new frmPersonMove(MoveType.OrgMember);
            frm.Title = "选择部门";
            if (frm.ShowDialog() == true)
            {
                this.orgId = frm.selectid;
                orgName = frm.selectname;
                txtOrgName.Text = this.orgName;
            }
        }

        private void rdoYes_Click(object sender, RoutedEventArgs e)
        {
            if (rdoYes.IsChecked == true)
            {
                // Inserts the row only when it is absent, at row index 9, so repeated clicks do
                // not add it twice.
                if(grid.RowDefinitions.IndexOf(row)<0)
                {
                    grid.RowDefinitions.Insert(9, row);
                }
                txtPublicName.Visibility = Visibility.Visible;
            }
        }

        private void rdoNo_Click(object sender, RoutedEventArgs e)
        {
            if (rdoNo.IsChecked == true)
            {
                // Detaches the row so the hidden public-name field takes up no space in the
                // layout.
                if (grid.RowDefinitions.IndexOf(row) >0)
                {
                    grid.RowDefinitions.Remove(row);
                }
                txtPublicName.Visibility = Visibility.Collapsed;
            }
        }



    }
}
