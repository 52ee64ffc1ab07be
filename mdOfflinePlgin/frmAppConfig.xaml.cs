/*
 * A dialog that edits the remoting address stored in the application's XML config file, using
 * AppConfigOperater to load, read, set and save nodes. On load it fills the IP and port boxes from
 * the RemotingIP and RemotingPort nodes. OK requires both boxes to be non-blank, writes
 * RemotingLinkType, RemotingIP and RemotingPort into a freshly loaded document and saves it back
 * to GetCurrentPath. Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// frmAppConfig.xaml 的交互逻辑
    /// </summary>
    public partial class frmAppConfig  : Galrarix.Wpf.Controls.BaseWindow
    {
        public frmAppConfig()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Port is checked before IP, so with both empty the port box gets focus; Trim makes
            // whitespace-only input count as empty.
            if (txtPort.Text.Trim() == "")
            {
                txtPort.Focus();
                return;
            }

            if (txtIp.Text.Trim() == "")
            {
                txtIp.Focus();
                return;
            }
            
            AppConfigOperater ar = new AppConfigOperater();
            // The whole file is reloaded here and saved back, so nodes other than the three set
            // below are written out as they were read.
            XmlDocument xd = ar.LoadConfigFile();
            ar.SetNodeValue("RemotingLinkType", "1", xd);
            ar.SetNodeValue("RemotingIP",txtIp.Text.Trim(), xd);
            ar.SetNodeValue("RemotingPort", txtPort.Text.Trim(), xd);
            xd.Save(ar.GetCurrentPath);
            // For a window opened with ShowDialog this closes it and makes ShowDialog return true;
            // Cancel leaves it unset, giving false.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AppConfigOperater ar = new AppConfigOperater();
            XmlDocument xd = ar.LoadConfigFile();
            txtIp.Text = ar.GetXmlNodeValue("RemotingIP", xd);
            txtPort.Text = ar.GetXmlNodeValue("RemotingPort", xd);
        }
    }
}
