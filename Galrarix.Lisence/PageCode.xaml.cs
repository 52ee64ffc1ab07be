using System;
using System.Windows;
using System.Windows.Controls;
using Dillon.Security;

namespace Galrarix.Lisence
{
    /// <summary>
    /// Interaction logic for PageCode.xaml
    /// </summary>
    public partial class PageCode : UserControl
    {
        public delegate void RefreshHandle();
        public event RefreshHandle RefreshUI;

        public PageCode()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var reg = SoftReg.GetInstance();

            this.lbSoftName.Text = SoftReg.SoftName;
            Security se = new Security();
            // The machine code is shown 3DES-encrypted with reg.key, and the copy button copies
            // exactly this text.
            this.txtMCode.Text = se.Encrypt3DES(reg.GetMachineCode(), reg.key);
            DateTime? regDate = null;
            // Starting at 0 means a failed CheckLisence falls through to the last branch and shows
            // the 15-day trial text.
            int rCode = 0;
            try
            {
                rCode = reg.CheckLisence(ref regDate, false, false);
            }
            catch (Exception eEx)
            {

            }
            // Only 99 counts as registered, and only then is the stored code read back into the
            // box.
            if (rCode == 99)
            {
                this.linkLabel1.Content = "软件已注册";
                this.txtRegCode.Text = reg.ReadLisence();
            }
            else if (rCode == 1)
            {
                this.linkLabel1.Content = "软件已过期";
            }
            else if (rCode == 2)
            {
                this.linkLabel1.Content = "软件没有注册，您还可以试用15天";
            }
            else if (rCode == 3)
            {
                this.linkLabel1.Content = "软件没有注册，您还可以试用5天";
            }
            else
            {
                this.linkLabel1.Content = "软件没有注册，你还可以试用15天";
            }

        }
        private void btnReg_Click(object sender, RoutedEventArgs e)
        {
            // Any exception here, including one from the RefreshUI handlers, shows the same format
            // warning.
            try
            {
                var reg = SoftReg.GetInstance();
                var isOk = reg.WriteLisence(DateTime.Now, this.txtRegCode.Text);
                if (isOk)
                    RefreshUI();
            }
            catch (Exception eEx)
            {
                MessageBoxEx.Show("格式不正确。请核实后重试！", "警告：");
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetDataObject(this.txtMCode.Text);
            MessageBoxEx.Show("机器码已经复制到粘贴板！", "提示：", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
