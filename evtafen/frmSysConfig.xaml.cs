/*
 * Edits per-user preferences. On load, each check box is ticked when its UserConfig flag is 0.
 * Save first writes the auto-login choice, then stores the data folder if it changed. It then
 * saves every flag as a UserSysConfigObj, reloads UserConfig and raises the message-notice change
 * event before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Galrarix.B.DB;
using Galrarix.B.Config;

namespace Galrarix.B
{
    /// <summary>
    /// frmSysConfig.xaml 的交互逻辑
    /// </summary>
    public partial class frmSysConfig : Galrarix.Wpf.Controls.BaseWindow
    {
        public frmSysConfig()
        {
            InitializeComponent();
            this.Tag = "frmSysConfig";
        }

        void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPrivateConfig();
            // When LoginUserID is 0 or less, the auto-login box stays visible but cannot be
            // changed.
            if (UserConfig.LoginUserID <= 0)
                ckAutoLogin.IsEnabled = false;
        }

        void LoadPrivateConfig()
        {
            if(DB.SystemConfig.IsAutoLogin())
            {
                ckAutoLogin.IsChecked = true;
            }
            // Each flag uses 0 for on: a TopMost of 0 ticks ckTopMost, and any other value leaves
            // it clear; the flags below follow the same rule.
            if (UserConfig.TopMost == 0)
            {
                ckTopMost.IsChecked = true;
            }

            if (UserConfig.DeskDock == 0)
            {
                ckWeltHidden.IsChecked = true;
            }

            // CloseType chooses between two radio buttons: 0 selects rdQuit, and any other value
            // selects rdHiddenTask.
            if (UserConfig.CloseType == 0)
            {
                rdQuit.IsChecked = true;
            }
            else
            {
                rdHiddenTask.IsChecked = true;
            }

            if (UserConfig.Shake == 0)
            {
                ckShake.IsChecked = true;
            }

            if (UserConfig.Popup == 0)
            {
                ckAutoPop.IsChecked = true;
            }

            if (UserConfig.CloseVoice == 0)
            {
                ckAutoSound.IsChecked = true;
            }

            if (UserConfig.CloseBlink == 0)
            {
                ckFlashLogo.IsChecked = true;
            }

            if (UserConfig.ChartMerge == 0)
            {
                ckMergeChat.IsChecked = true;
            }
            txtReceivePath.Text = UserConfig.PrivatePath;
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Auto-login is stored on its own before the other settings, so it stays saved even if
            // the later save fails or throws.
            SystemConfig.SaveAutoLogin(ckAutoLogin.IsChecked == true ? true : false);
            UserSysConfigObj info = new UserSysConfigObj();

            // Reverses the load mapping: a ticked box writes 0 and an unticked box writes 1, and
            // each setting below follows the same pattern.
            if (ckTopMost.IsChecked == true)
            {
                info.TopMost = 0;
            }
            else
            {
                info.TopMost = 1;
            }
            if (ckWeltHidden.IsChecked == true)
            {
                info.DesktopDock = 0;
            }
            else
            {
                info.DesktopDock = 1;
            }

            // Any state other than rdHiddenTask being ticked is saved as 0, the quit choice.
            if (rdHiddenTask.IsChecked == true)
            {
                info.CloseType = 1;
            }
            else
            {
                info.CloseType = 0;
            }
            if (ckShake.IsChecked == true)
            {
                info.Shake = 0;
            }
            else
            {
                info.Shake = 1;
            }
            if (ckAutoPop.IsChecked == true)
            {
                info.Popup = 0;
            }
            else
            {
                info.Popup = 1;
            }
            if (ckAutoSound.IsChecked == true)
            {
                info.Voice = 0;
            }
            else
            {
                info.Voice = 1;
            }
            if (ckFlashLogo.IsChecked == true)
            {
                info.Blink = 0;
            }
            else
            {
                info.Blink = 1;
            }
            if (ckMergeChat.IsChecked == true)
            {
                info.ChatMerge = 0;
            }
            else
            {
                info.ChatMerge = 1;
            }

            try
            {
                // The folder is saved only when the text differs from the current value. The
                // directory is created and UserConfig.PrivatePath updated only after
                // SavePrivatePath reports success. A false result there does not stop the flags
                // from being saved.
                if (txtReceivePath.Text != UserConfig.PrivatePath)
                {
                    if (LoggedUser.SavePrivatePath(txtReceivePath.Text))
                    {
                        AppUtility.CreateDirectory(txtReceivePath.Text);
                        UserConfig.PrivatePath = txtReceivePath.Text;
                    }
                }
                if (UserSysConfig.SaveConfig(info))
                {
                    // Reloading UserConfig from storage refreshes the in-memory flags before the
                    // notice event is raised.
                    UserConfig.InitUserConfig(UserSysConfig.GetConfigInfo());
                    CommonDeleteEvent.ESetChangeMsgNotice(); 
                    Galrarix.MessageBoxEx.Show("更新配置成功", "更新配置", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                }
                else
                {
                    Galrarix.MessageBoxEx.Show("更新配置失败", "更新配置", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                Galrarix.MessageBoxEx.Show(ex.Message.ToString(), "更新配置", MessageBoxButton.OK, MessageBoxImage.Error);
                // Unlike the case where the save returns false, an exception also closes the
                // window, and any edits not yet stored are lost.
                this.Close();
            }
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only fills the text box; the chosen folder is stored when Save is clicked.
        /// </summary>
        private void btnEditPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fDialog = new System.Windows.Forms.FolderBrowserDialog();
            fDialog.Description = "请选择个人数据目录...";
            if (fDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtReceivePath.Text = fDialog.SelectedPath;
            }
        }
    }
}
