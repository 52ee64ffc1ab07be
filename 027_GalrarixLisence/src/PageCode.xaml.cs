/*
 * Shows this machine's code encrypted with 3DES under the registration key, lets the user copy it,
 * and accepts a registration code. On load it checks the stored licence through the shared SoftReg
 * instance. Only for the ErrorCode.午夜日期超过 result does it fill the registration box with the stored
 * licence text; the other handled results leave the box as it is. Registering writes the entered
 * code together with the current time, and raises RefreshUI on success so the host can update its
 * view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dillon.Security;

namespace Galrarix.Lisence
{
    public partial class PageCode : UserControl
    {
        public PageCode()
        {
            InitializeComponent();
        }
        public delegate void RefreshHandle();
        /// <summary>
        /// Raised only from btnReg_Click, and only after WriteLisence returns true.
        /// </summary>
        public event RefreshHandle RefreshUI;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SoftReg reg = SoftReg.GetInstance();
            Security MySecurity = new Security();
            txtMCode.Text = MySecurity.Encrypt3DES(reg.GetMachineCode(), reg.key);
            DateTime? _OldLisenceDate;
            // Stays 0 if CheckLisence throws, because the catch below discards the exception.
            int TmpCheck = 0;
            try
            {
                TmpCheck = reg.CheckLisence(out _OldLisenceDate, false, false);
            }
            catch (Exception) { }

            if (TmpCheck == (int)ErrorCode.午夜日期超过)   //证书不过期
            {
                txtRegCode.Text = reg.ReadLisence();
            }
            else if (TmpCheck == (int)ErrorCode.系统时间倒退)
            {
            }
            else if (TmpCheck == (int)ErrorCode.证书过期)
            {
            }
            else if (TmpCheck == (int)ErrorCode.非法证书)
            {
            }
        }

        private void btnReg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SoftReg reg = SoftReg.GetInstance();
                // The write result alone decides whether RefreshUI is raised. A thrown exception
                // shows the failure message instead.
                bool result = reg.WriteLisence(DateTime.Now, txtRegCode.Text);
                if (result)
                {
                    this.RefreshUI();
                }
            }
            catch(Exception ee)
            {
                MessageBoxEx.Show("注册失败！", "注册");
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetDataObject(txtMCode.Text);   //复制
            MessageBoxEx.Show("机器码已经复制到剪贴板, 您可直接粘贴到邮件文本中发送到指定注册邮箱！", "机器码", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
