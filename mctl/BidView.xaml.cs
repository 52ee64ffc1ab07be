/*
 * A read-only WPF window that shows one tender's details, fetched by id from WebSrv.srv, in labels
 * and a file panel.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Melvaria
{
    /// <summary>
    /// BidView.xaml 的交互逻辑
    /// </summary>
    public partial class BidView : Window
    {

        public BidView(string bidid)
        {
            InitializeComponent();
            Icon = BmpConvert.ToIcon("melvaria.jpg");

            try
            {
                // Unlike BidEdit, any load error is silently swallowed. The window still opens and
                // shows whatever fields were filled before the failure.
                LoadBiddingInfo(bidid);
            }
            catch { }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A maximized window is restored to normal size first so that DragMove can move it.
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

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LoadBiddingInfo(string bidid)
        {
            DataSet ds = WebSrv.srv.BiddingGetInfo(bidid); 
            // Only the first row is shown; if there are no rows, every label stays at its default.
            if (ds.Tables[0].Rows.Count > 0)
            {
                lblName.Content = ds.Tables[0].Rows[0]["BidName"].ToString();
                lblKind.Content = ds.Tables[0].Rows[0]["BidKind"];
                lblEndDate.Content = ((DateTime)ds.Tables[0].Rows[0]["BidEndDate"]).ToString("yyyy-MM-dd");
                lblPubCompany.Content = ds.Tables[0].Rows[0]["PubCompany"];
                lblPubMan.Content = ds.Tables[0].Rows[0]["PubName"];
                lblPubPhone.Content = ds.Tables[0].Rows[0]["PubPhone"];
                lblPubMail.Content = ds.Tables[0].Rows[0]["PubEMail"];
                lblMemo.Text = ds.Tables[0].Rows[0]["BidRequire"].ToString();

                // Passes false here, where BidEdit passes true to the same call.
                WebFile.FillControl(plFiles, "upload/bid/", ds.Tables[0].Rows[0]["BidID"].ToString(), false);
            }
        }
    }
}
