using System;
using System.Threading.Tasks;
using System.Windows;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 把网页上的企业（协议 action=resource，参数为企业帐号）加入我的资源：选资源分组，存到服务器，
    /// 再通知我的资源树（ESetChangeResComp，Add）
    /// </summary>
    public partial class frmJoinMyRes : BaseWindow
    {
        private CompanyObj company;

        public frmJoinMyRes(string melvaria)
        {
            InitializeComponent();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CompanyObj comp = Company.GetCompanyInfoByMelvaria(melvaria);
                    var groups = MyResource.GetGroupList(false);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        company = comp;
                        txtCompany.Text = comp == null ? "没有找到企业：" + melvaria : comp.Name;
                        treeData.BindSourceByFixedParent(new int[] { 1, 2, 3 }, groups);
                        btnOK.IsEnabled = comp != null;
                    }));
                }
                catch (Exception)
                {
                }
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            TreeViewGroup group = treeData.SelectedItem as TreeViewGroup;
            if (group == null)
            {
                MessageBoxEx.Show("请选择分组");
                return;
            }
            // 由 0（不在任何分组）移入所选分组
            string msg = "";
            if (!MyResource.ChangeResComp(0, group.ID, UserConfig.LoginUserID, company.ID, ref msg))
            {
                MessageBoxEx.Show(msg, "加入我的资源", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            company.GroupID = group.ID;
            CommonDeleteEvent.ESetChangeResComp(company, ActionType.Add);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
