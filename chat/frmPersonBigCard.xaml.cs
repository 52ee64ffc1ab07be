using System;
using System.Windows;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 个人名片: a user's card (ucPersonBigCardShow); the signed-in user's own card can be edited
    /// (ucPersonBigCardEdit). One window per user (Tag).
    /// </summary>
    public partial class frmPersonBigCard : BaseWindow
    {
        private readonly int userId;

        /// <summary>
        /// Raised after the signed-in user's card was saved.
        /// </summary>
        public event EventHandler UserPropertyChanged;

        public frmPersonBigCard(int userId)
        {
            InitializeComponent();
            this.userId = userId;
            this.Tag = userId;
            this.cardShow.LoadUserInfo(userId);
            if (userId == UserConfig.LoginUserID)
            {
                this.btnEdit.Visibility = Visibility.Visible;
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            this.cardEdit.LoadUserInfo(this.userId);
            this.cardShow.Visibility = Visibility.Collapsed;
            this.btnEdit.Visibility = Visibility.Collapsed;
            this.cardEdit.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cancel or a saved card goes back to the card; a refused save stays in the editor.
        /// </summary>
        private void cardEdit_SetChange(bool ischange, bool failorsuccess)
        {
            if (ischange && !failorsuccess)
            {
                return;
            }
            if (ischange && UserPropertyChanged != null)
            {
                UserPropertyChanged(this, EventArgs.Empty);
            }
            this.cardShow.LoadUserInfo(this.userId);
            this.cardEdit.Visibility = Visibility.Collapsed;
            this.cardShow.Visibility = Visibility.Visible;
            this.btnEdit.Visibility = Visibility.Visible;
        }
    }
}
