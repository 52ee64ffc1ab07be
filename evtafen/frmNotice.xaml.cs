using System;
using System.Threading.Tasks;
using System.Windows;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 通知消息（MsgType.ModelMessage）：发送人与内容
    /// </summary>
    public partial class frmNotice : BaseWindow
    {
        public frmNotice(int sendId, string content)
        {
            InitializeComponent();
            txtContent.Text = content;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    UserObj user = User.GetInfo(sendId);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txtSender.Text = user.ViewName;
                    }));
                }
                catch (Exception)
                {
                }
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
