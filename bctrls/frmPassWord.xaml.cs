/*
 * Password prompt for a user name given by the caller. The login button calls LoggedUser.DoLogin
 * with that name and the typed password. It closes with DialogResult true only when the returned
 * list holds the user whose ID equals UserConfig.LoginUserID. Cancel and the bound command close
 * with DialogResult false. Closing any way without success leaves it false or null. In both cases
 * the Closing handler sets UserConfig.OfflineType to 1, and it clears UserConfig.FrmPassIsShow on
 * every close.
 */
using Galrarix.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Galrarix.B
{
    /// <summary>
    /// frmPassWord.xaml 的交互逻辑
    /// </summary>
    public partial class frmPassWord : BaseWindow
    {
        /// <summary>
        /// Null until a login returns the user matching UserConfig.LoginUserID. The caller reads it
        /// after DialogResult true.
        /// </summary>
        public UserObj userlogged;

        public frmPassWord(string username)
        {
            InitializeComponent();
            userName = username;
        }

        #region ZD_指项

        
        /// <summary>
        /// Holds the last password typed, even when that login fails.
        /// </summary>
        public string returnpassword = "";
        /// <summary>
        /// 登录用户名
        /// </summary>
        private string userName = "";

        #region ZD_事件
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtPassWord.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Input made only of whitespace is rejected, but the untrimmed password is what gets
            // sent.
            if (string.IsNullOrEmpty(txtPassWord.Password.Trim()))
            {
                MessageBoxEx.Show("请输入密码！", "密码输入");
                return;
            }
            try
            {
                returnpassword = txtPassWord.Password;
                List<UserObj> olist = LoggedUser.DoLogin(userName, returnpassword);
                if (olist != null && olist.Count > 0)
                {
                    userlogged = olist.Find(x => x.ID == UserConfig.LoginUserID);
                }
               
                if (userlogged != null)
                {
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBoxEx.Show("登录失败,请重试!", "登录", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception)
            {
                // Any exception from DoLogin shows the same message as a login that found no
                // matching user.
                MessageBoxEx.Show("登录失败,请重试!", "登录", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion

        #endregion

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The bound command does the same as the Cancel button.
            btnCancle_Click(null, null);
        }

        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            UserConfig.FrmPassIsShow = false;
            // DialogResult is null when the window is closed from the title bar, so that case also
            // sets OfflineType to 1.
            if (DialogResult != true)
                UserConfig.OfflineType = 1;
        }
    }
}
