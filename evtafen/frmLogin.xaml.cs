using System;
using System.Collections.Generic;
using System.Windows;
using Galrarix.B.controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 登录：输入帐号（MDT 号、企业帐号、手机、邮箱或昵称）与密码，经 LoggedUser.DoLogin 登录；一个登录名
    /// 对应几个帐号时（ucMenuUser 列出）点选其一。"局域网" 不登录，以局域网游客进入（LoginUser 为 null）。
    /// </summary>
    public partial class frmLogin : BaseWindow
    {
        public UserObj LoginUser;
        public string UserName = "";
        public string PassWord = "";

        public bool IsAutoLogin
        {
            get { return chkAutoLogin.IsChecked == true; }
        }

        public frmLogin(string username)
        {
            InitializeComponent();
            txtUserName.Text = username;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (txtUserName.Text == "")
                txtUserName.Focus();
            else
                txtPassWord.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtUserName.Text.Trim()) || string.IsNullOrEmpty(txtPassWord.Password))
            {
                MessageBoxEx.Show("请输入帐号和密码！", "登录");
                return;
            }
            List<UserObj> users;
            try
            {
                users = LoggedUser.DoLogin(txtUserName.Text.Trim(), txtPassWord.Password);
            }
            catch (Exception ex)
            {
                // ExceptionUser 带服务器的提示，ExceptionNet 为访问网络失败
                MessageBoxEx.Show(ex.Message, "登录", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            UserName = txtUserName.Text.Trim();
            PassWord = txtPassWord.Password;
            if (users.Count == 1)
            {
                Choose(users[0]);
                return;
            }
            stackUsers.Children.Clear();
            foreach (UserObj user in users)
            {
                ucMenuUser item = new ucMenuUser();
                item.IntializeUserInfo(user);
                item.ClickMenu += (s) => Choose(((ucMenuUser)s).MenuUser);
                stackUsers.Children.Add(item);
            }
            stackUsers.Visibility = Visibility.Visible;
        }

        private void Choose(UserObj user)
        {
            LoginUser = user;
            this.DialogResult = true;
        }

        private void btnLan_Click(object sender, RoutedEventArgs e)
        {
            LoginUser = null;
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
