/*
 * A WPF window for creating or editing a tender record through the web service WebSrv.srv. The
 * parameterless constructor opens an empty form, and the constructor taking an id fills the text
 * boxes and the file panel from the stored record. Publishing first checks the name and the end
 * date. It then adds or updates the record, depending on whether CurrentBidID is set, and uploads
 * the files in plFiles under "upload/bid/" keyed by that id. The publish button closes the window
 * only when the upload reports success.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Data;

namespace Melvaria
{
    /// <summary>
    /// BidEdit.xaml 的交互逻辑
    /// </summary>
    public partial class BidEdit : Window
    {
        /// <summary>
        /// Null means the tender is new. It is set by the id constructor or after a successful add,
        /// and publishing checks it to choose between add and update.
        /// </summary>
        private string CurrentBidID = null;
        public BidEdit()
        {
            InitializeComponent();
            // The publisher fields start empty, so on publish each one left empty is replaced by
            // the matching AppUser value.
            txtPubCompany.Text = "";
            txtPubName.Text = "";
            txtPubPhone.Text = "";
            txtPubEMail.Text = "";
            Icon = BmpConvert.ToIcon("melvaria.jpg");
        }

        public BidEdit(string bidid)
        {
            InitializeComponent();
            Icon = BmpConvert.ToIcon("melvaria.jpg");

            try
            {
                // The id is stored before loading, so publishing updates this tender rather than
                // creating a new one. A failed load is shown and the window is not opened, so a
                // half-filled form can't overwrite the tender.
                LoadBiddingInfo(CurrentBidID = bidid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "招标信息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                throw;
            }
        }

        private void LoadBiddingInfo(string bidid)
        {
            DataSet ds = WebSrv.srv.BiddingGetInfo(bidid); 
            // Only the first row of the first table is read. If there are no rows the form stays
            // blank, but CurrentBidID is still set, so publishing will call update for that id.
            if (ds.Tables[0].Rows.Count > 0)
            {
                txtBidName.Text = ds.Tables[0].Rows[0]["BidName"].ToString();
                txtBidKind.Text = ds.Tables[0].Rows[0]["BidKind"].ToString();
                // A DBNull date would throw here and abort the rest of the fill; the constructor
                // then shows the error and the window doesn't open.
                txtBidEndDate.Text = ((DateTime)ds.Tables[0].Rows[0]["BidEndDate"]).ToString("yyyy-MM-dd");
                txtPubCompany.Text = ds.Tables[0].Rows[0]["PubCompany"].ToString();
                txtPubName.Text = ds.Tables[0].Rows[0]["PubName"].ToString();
                txtPubPhone.Text = ds.Tables[0].Rows[0]["PubPhone"].ToString();
                txtPubEMail.Text = ds.Tables[0].Rows[0]["PubEMail"].ToString();
                txtBidRequire.Text = ds.Tables[0].Rows[0]["BidRequire"].ToString();
                // The files are keyed by the row's BidID column, not by the id passed in.
                WebFile.FillControl(plFiles, "upload/bid/", ds.Tables[0].Rows[0]["BidID"].ToString(),true);
            }
        }
        
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A maximized window is restored to normal size before dragging so that DragMove can
            // move it.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                this.DragMove();
            }
            else
            {
                this.DragMove();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnPublish_Click(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty name is rejected; a name of spaces passes.
            if (txtBidName.Text == "")
            {
                MessageBox.Show(this, "请填写招标项目名称！", "招标信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtBidName.Focus();
                return;
            }

            DateTime dt;
            // TryParse follows the current culture, so formats other than yyyy-MM-dd may also be
            // accepted.
            if (!DateTime.TryParse(txtBidEndDate.Text, out dt))
            {
                MessageBox.Show(this, "交货日期格式不正确，应为yyyy-MM-dd！", "招标信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtBidEndDate.Focus();
                return;
            }
                        
            try
            {
                if (CurrentBidID == null)
                {
                    // Empty publisher fields fall back to the AppUser values. AppUser.Melvaria is
                    // passed only when adding, never to update.
                    int netid = WebSrv.srv.BiddingAdd(txtBidName.Text, txtBidKind.Text,dt,txtBidRequire.Text,
                        txtPubCompany.Text == "" ? AppUser.CompanyName : txtPubCompany.Text,
                        txtPubName.Text == "" ? AppUser.MelvariaName : txtPubName.Text,
                        txtPubPhone.Text == "" ? AppUser.Phone : txtPubPhone.Text,
                        txtPubEMail.Text == "" ? AppUser.EMail : txtPubEMail.Text,
                        AppUser.Melvaria);

                    // The new id is stored before the upload. If the upload fails or throws,
                    // publishing again updates this record instead of adding a duplicate.
                    CurrentBidID = netid.ToString();
                    try
                    {
                        // The file panel is disabled during the upload. The finally block
                        // re-enables it and clears the progress label, whether Upload returns
                        // true, returns false or throws.
                        plFiles.IsEnabled = false;
                        // When Upload returns false, no message is shown and the window stays
                        // open.
                        if (WebFile.Upload(plFiles, lblProcess, "upload/bid/", CurrentBidID))
                        {
                            MessageBox.Show(this, "招标信息保存成功，请管理人员审核！", "招标信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            Close();
                        }
                    }
                    finally
                    {
                        plFiles.IsEnabled = true;
                        lblProcess.Content = "";
                    }
                }
                else
                {
                    WebSrv.srv.BiddingUpdate(CurrentBidID, txtBidName.Text, txtBidKind.Text, dt, txtBidRequire.Text,
                        txtPubCompany.Text == "" ? AppUser.CompanyName : txtPubCompany.Text,
                        txtPubName.Text == "" ? AppUser.MelvariaName : txtPubName.Text,
                        txtPubPhone.Text == "" ? AppUser.Phone : txtPubPhone.Text,
                        txtPubEMail.Text == "" ? AppUser.EMail : txtPubEMail.Text
                        );

                    try
                    {
                        plFiles.IsEnabled = false;
                        // As with the add path, the window closes only if this upload succeeds.
                        if (WebFile.Upload(plFiles, lblProcess, "upload/bid/", CurrentBidID))
                        {
                            MessageBox.Show(this, "招标信息修改成功，请管理人员重新审核！", "招标信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            Close();
                        }
                    }
                    finally
                    {
                        plFiles.IsEnabled = true;
                        lblProcess.Content = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from add, update or upload are shown here, and the window stays open so
                // the user can retry.
                MessageBox.Show(this, ex.Message, "招标信息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors raised while selecting files are reported in a message box rather than
                // passed on.
                WebFile.Select(plFiles);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "招标信息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

    }
}
