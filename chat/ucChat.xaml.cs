/*
 * A chat panel for one contact: Init stores the contact's user and company IDs, adds the user to
 * TempMessage.CurrentChatUsers and starts the child panels, and CloseChat undoes this. Files
 * dropped anywhere on the control go to the file-transfer panel for the current UserID. A
 * right-hand area holds up to three tabs (company info, chat record, file transfer); the Show/Hide
 * methods reveal or remove a tab, and ShowDefaultTab picks which visible tab to select. CloseChat
 * tears everything down only after the file panel agrees to cancel its transfers, so Init must run
 * before CloseChat.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Wpf;
namespace Galrarix.B {
    /// <summary>
    /// ucChat.xaml 的交互逻辑
    /// </summary>
    public partial class ucChat : UserControl {
        /// <summary>
        /// 与聊天对象用户ID
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 与聊天对象公司ID
        /// </summary>
        public int CompID { get; set; }
        public ucChat() {
            InitializeComponent(); 
            // Passing true registers these handlers for handled events too, so drags over a child
            // such as a rich text box that already marks the event handled still reach them.
            this.AddHandler(UIElement.DragOverEvent, new DragEventHandler(RichTextBox_DragOver), true);
            this.AddHandler(UIElement.DropEvent, new DragEventHandler(RichTextBox_Drop), true);
        }
        
        private void RichTextBox_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.All;
            else
                e.Effects = DragDropEffects.None;
            // Leaving the event unhandled lets it keep routing to other handlers after the effect
            // is set.
            e.Handled = false;
        }

        private void RichTextBox_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null) {
                    for (int i = 0; i < files.Length; i++) {
                        // Folders are skipped, so dropping one folder and two files sends just the
                        // two files.
                        if (System.IO.Directory.Exists(files[i]))
                            continue;
                        chatTop_SendFileEvent(UserID, files[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化聊天框
        /// </summary>
        /// <param name="userId">朋友ID</param>
        /// <param name="compId">公司ID</param>
        public void Init(int userId,int compId) {
            this.UserID = userId;
            this.CompID = compId;
            // Registered before the child panels start; CloseChat removes this entry again.
            TempMessage.CurrentChatUsers.Add(userId);
            // The three Init calls run one after another on a thread-pool task, while
            // chatFile.Init below runs on the calling thread and may finish before them.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            { 
                this.chatTop.Init(userId, compId);
                this.chatMain.Init(userId, compId);
                this.chatCompany.Init(userId,compId);
            });
            this.chatFile.Init(userId);
        }
        /// <summary>
        /// 关闭聊天
        /// </summary>
        public Boolean CloseChat() {
            // If the file panel refuses to cancel its transfers, nothing is closed, the user stays
            // registered, and false is returned so the caller can keep the chat open.
            if (this.chatFile.CancelAllFileTrans()) {
                this.chatTop.CloseMe();
                this.chatCompany.CloseMe();
                this.chatRecord.CloseMe();
                this.chatFile.CloseMe();

                TempMessage.CurrentChatUsers.Remove(UserID);
                this.chatMain.StopReceiveMessage();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 拖动发送文件
        /// </summary>
        /// <param name="userId">发送到的用户ID</param>
        /// <param name="filePath">文件路径</param>
        private void chatTop_SendFileEvent(int userId, string filePath) {
            this.chatFile.SendFile(userId, filePath);
        }
        /// <summary>
        /// 点击公司简介
        /// </summary>
        private void tabCompany_Checked(object sender, RoutedEventArgs e) {
            chatCompany.Visibility = Visibility.Visible;
            chatRecord.Visibility = Visibility.Collapsed;
            chatFile.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 点击聊天记录
        /// </summary>
        private void tabRecord_Checked(object sender, RoutedEventArgs e) {
            chatCompany.Visibility = Visibility.Collapsed;
            chatRecord.Visibility = Visibility.Visible;
            chatFile.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 点击传输文件
        /// </summary>
        private void tabFile_Checked(object sender, RoutedEventArgs e) {
            chatCompany.Visibility = Visibility.Collapsed;
            chatRecord.Visibility = Visibility.Collapsed;
            chatFile.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 显示公司简介按钮
        /// </summary>
        internal void ShowCompanyInfo() {
            // A left and top border marks that a side panel is shown; ShowDefaultTab sets it back
            // to zero when no tab is left visible.
            this.right.BorderThickness = new Thickness(1,1,0,0);
            this.tabCompany.IsChecked = true;
            this.tabCompany.Visibility = Visibility.Visible;
            this.chatCompany.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 显示聊天记录按钮
        /// </summary>
        internal void ShowRecordHistory() {
            this.right.BorderThickness = new Thickness(1, 1, 0, 0);
            this.tabRecord.IsChecked = true;
            this.tabRecord.Visibility = Visibility.Visible;
            this.chatRecord.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 隐藏聊天记录按钮
        /// </summary>
        internal void HideRecordHistory() {
            this.tabRecord.Visibility = Visibility.Collapsed;
            // Hidden hides the panel but still keeps its layout space, while the tab button itself
            // is Collapsed.
            this.chatRecord.Visibility = Visibility.Hidden;
            ShowDefaultTab();
        }
        /// <summary>
        /// 显示文件传输按钮
        /// </summary>
        internal void ShowFileTrans() {
            this.right.BorderThickness = new Thickness(1, 1, 0, 0);
            this.tabFile.IsChecked = true;
            this.tabFile.Visibility = Visibility.Visible;
            this.chatFile.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 隐藏文件传输按钮
        /// </summary>
        internal void HideFileTrans() {
            this.tabFile.Visibility = Visibility.Collapsed;
            this.chatFile.Visibility = Visibility.Hidden;
            ShowDefaultTab();
        }
        /// <summary>
        /// 显示默认项
        /// </summary>
        private void ShowDefaultTab() {
            // Selection order is company, then file, then record: with company hidden and both
            // file and record visible, the file tab is checked.
            if (tabCompany.Visibility == Visibility.Visible) {
                this.tabCompany.IsChecked = true;
                return;
            }
            if (tabFile.Visibility == Visibility.Visible) {
                this.tabFile.IsChecked = true;
                return;
            }
            if (tabRecord.Visibility == Visibility.Visible) {
                this.tabRecord.IsChecked = true;
                return;
            }
            // Only reached when all three tabs are hidden, so the right-hand border is removed.
            right.BorderThickness = new Thickness(0);
        }
    }
}
