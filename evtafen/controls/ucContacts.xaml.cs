using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 主面板的联系人页：我的资源（资源企业、好友、公共帐号）、组织架构（企业帐号才有）、关注的企业
    /// </summary>
    public partial class ucContacts : UserControl, IScrollPanelItem
    {
        public ucContacts()
        {
            InitializeComponent();
            if (UserConfig.LoginCompanyID == 0)
            {
                myOrg.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 显示选中的一页：0 我的资源，1 组织架构，2 关注企业
        /// </summary>
        public void ScrollToView()
        {
            if (UserConfig.LoginUserID > 0)
            {
                if (this.myResource.IsChecked == true)
                {
                    this.myContacts.ScrollInView(0);
                }
                else if (this.myOrg.IsChecked == true)
                {
                    this.myContacts.ScrollInView(1);
                }
                else
                {
                    this.myContacts.ScrollInView(2);
                }
            }
        }

        private void myResource_Click(object sender, RoutedEventArgs e)
        {
            this.myContacts.ScrollInView(0);
        }

        private void myOrg_Click(object sender, RoutedEventArgs e)
        {
            this.myContacts.ScrollInView(1);
        }

        private void myAttention_Click(object sender, RoutedEventArgs e)
        {
            this.myContacts.ScrollInView(2);
        }
    }
}
