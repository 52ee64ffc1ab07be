using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Galrarix.Net;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 添加联系人: asks the server to send the signed-in user's friend request, with a note, to an account.
    /// </summary>
    public partial class frmFriendApply : BaseWindow
    {
        /// <summary>
        /// The API endpoint of a friend request (relative to InterfaceUrl.IUrl).
        /// </summary>
        private const string IAddFriend = "AddFriend";

        private readonly string melvaria;

        public frmFriendApply(string melvaria)
        {
            InitializeComponent();
            this.melvaria = melvaria;
            this.Tag = melvaria;
            this.txtUser.Text = melvaria;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    UserObj user = User.GetUserObjLevel1ByMelvaria(melvaria);
                    if (user != null)
                    {
                        this.Dispatcher.Invoke(new Action(() => { this.txtUser.Text = user.ViewName + "(" + melvaria + ")"; }));
                    }
                }
                catch (Exception) { }
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("userid", UserConfig.LoginUserID.ToString());
            para.Add("melvaria", this.melvaria);
            para.Add("message", this.txtMessage.Text.Trim());
            try
            {
                JsonObj result = WebAPI.Post(InterfaceUrl.IUrl + IAddFriend, para);
                if (MdConvert.ToString(result.Get("State"), "") == "1")
                {
                    MessageBoxEx.Show("好友申请已发送！", "添加联系人", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                    return;
                }
                MessageBoxEx.Show(MdConvert.ToString(result.Get("Message"), "访问网络失败！"), "添加联系人", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "添加联系人", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
