/*
 * Shows a modal message dialog with an icon, a text, a title, optional OK/Cancel buttons and an
 * optional check box. The main constructor does all the setup: it picks the icon, fills the text,
 * and sets button visibility and left margins by button type and by whether the check box shows.
 * The button handlers set DialogResult and close the window, so a caller reads the outcome from
 * ShowDialog and then reads Checked for the check box state.
 */
using Galrarix.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Galrarix.B
{
    /// <summary>
    /// 消息提示框，参照Windows风格
    /// </summary>
    public partial class frmMessageBox : BaseWindow
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Checked { get; set; }


        /// <summary>
        /// frmMessageBox构造初始化
        /// </summary>
        public frmMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="Message">消息内容</param>
        /// <param name="Title">消息提示框标题</param>
        /// <param name="CheckTitle">复选框Title，如若CheckTitle为空，则不显示复选框</param>
        /// <param name="MsgInfo">消息类型</param>
        /// <param name="MsgButton">按钮类型</param>
        public frmMessageBox(string Message, string Title = "提示", string CheckTitle = "", MessageBoxInfoIcon MsgInfo = MessageBoxInfoIcon.Info, MessageBoxButton MsgButton = MessageBoxButton.OK)
        {
            InitializeComponent();
            // A null or empty CheckTitle collapses the check box, so it takes no layout space; the
            // margins chosen below depend on this.
            if (string.IsNullOrEmpty(CheckTitle))
            {
                ckSelect.Visibility = Visibility.Collapsed;
            }

            // Any MsgInfo value outside the four listed cases falls back to the info icon, the
            // same as Info.
            switch (MsgInfo)
            {
                case MessageBoxInfoIcon.Info:
                    imgType.Source = new BitmapImage(new Uri("pack://application:,,,/bctrls;component/images/inforFile.png"));
                    break;
                case MessageBoxInfoIcon.Warning:
                    imgType.Source = new BitmapImage(new Uri("pack://application:,,,/bctrls;component/images/warningFile.png"));
                    break;
                case MessageBoxInfoIcon.Error:
                    imgType.Source = new BitmapImage(new Uri("pack://application:,,,/bctrls;component/images/errorFile.png"));
                    break;
                case MessageBoxInfoIcon.Question:
                    imgType.Source = new BitmapImage(new Uri("pack://application:,,,/bctrls;component/images/questionFile.png"));
                    break;
                default:
                    imgType.Source = new BitmapImage(new Uri("pack://application:,,,/bctrls;component/images/inforFile.png"));
                    break;
            }
            this.MsgText.Text = Message;
            this.Title = Title;
            // The content is assigned even when empty, because the box is then already collapsed.
            ckSelect.Content = CheckTitle;
            if (MsgButton == MessageBoxButton.OKCancel)
            {
                //当为确认框时的位置处理
                if (string.IsNullOrEmpty(CheckTitle))
                {
                    // Without a check box the pair is pushed right: OK gets a 100 left margin and
                    // Cancel sits 30 after it.
                    btnOK.Margin = new Thickness(100, 0, 0, 0);
                    btnCancel.Margin = new Thickness(30, 0, 0, 0);
                }
                else
                {
                    // With a check box visible, OK starts at 0 so both buttons still fit next to
                    // it.
                    btnOK.Margin = new Thickness(0, 0, 0, 0);
                    btnCancel.Margin = new Thickness(30, 0, 0, 0);
                }
                btnOK.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                // Any button type other than OKCancel shows OK alone.
                btnCancel.Visibility = Visibility.Collapsed;
                //当为确认框时的位置处理
                if (string.IsNullOrEmpty(CheckTitle))
                {
                    // A lone OK gets a 150 left margin without a check box, or 110 when the check
                    // box takes space beside it.
                    btnOK.Margin = new Thickness(150, 0, 0, 0);
                }
                else
                {
                    btnOK.Margin = new Thickness(110, 0, 0, 0);
                }
            }
        }
        #region 按钮事件
        /// <summary>
        /// OK按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, DialogResult can only be set on a window shown with ShowDialog, and true
            // becomes that call's return value.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Cancle按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel gives false, so the caller can tell it apart from OK.
            DialogResult = false;
            Close();
        }
        #endregion
        #region checBox事件
        /// <summary>
        /// 选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckSelect_Checked(object sender, RoutedEventArgs e)
        {
            // Checked copies the box state only when this handler runs.
            if ((bool)ckSelect.IsChecked)
            {
                Checked = true;
            }
            else { Checked = false; }
        }
        #endregion
    }
}
