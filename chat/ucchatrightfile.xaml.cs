/*
 * Side panel that lists file transfers with one peer user, with the newest at the top. Init
 * records the peer, subscribes to the shared receive event and takes over any pending file
 * requests from that peer. SendFile and incoming requests each insert a ucChatRightFileTransNode
 * and reveal the panel. Small .mdtemp files and pushed pictures are fetched without a node and
 * then replace a waiting image in the chat view. CloseMe unsubscribes and shrinks the owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Net;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;
using System.Windows.Forms;

namespace Galrarix.B
{
    public partial class ucChatRightFile : DockPanel
    {
        public ucChatRightFile()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Maps a message id to the file key of a silent download, so the progress callback can
        /// tell which waiting image to replace.
        /// </summary>
        private Dictionary<long, string> SlientFileKeys = new Dictionary<long, string>();
        private static readonly object lockslientfile = new object();

        private int UserID { get; set; }

        public void Init(int userId)
        {
            this.UserID = userId;

            // The handler stays attached to the static event until CloseMe removes it.
            MsgEvents.ReceiveMessageEvent += MsgEvents_ReceiveMessageEvent;

            // Walks backwards so RemoveAt does not shift entries not yet visited. With pending [A,
            // B] from this user, B is inserted first and A goes above it, so the panel shows A, B
            // in the list's order.
            for (int i = TempMessage.NoOpenedFileReceiveList.Count - 1; i >= 0; i--)
            {
                if (TempMessage.NoOpenedFileReceiveList[i].SendID == this.UserID)
                {
                    this.AddToReceiveFileQueue(TempMessage.NoOpenedFileReceiveList[i]);
                    TempMessage.NoOpenedFileReceiveList.RemoveAt(i);
                }
            }
        }

        public void SendFile(int userId, string filePath)
        {
            ucChatRightFileTransNode node = new ucChatRightFileTransNode();
            // New nodes go to index 0, so the newest transfer is at the top and index Count-1
            // holds the oldest.
            this.lstFiles.Children.Insert(0, node);
            node.SendFile(userId, filePath);
            this.SetSaveButtonVisible();
            this.ShowMe();
        }
        public bool CancelAllFileTrans()
        {
            if (this.lstFiles.Children.Count == 0)
            {
                return true;
            }

            if (MessageBoxEx.Show("确认要全部取消文件传输吗？", "取消", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The loop runs until lstFiles is empty, so it expects each CancelFileTrans to
                // take its node out of the list. The count check cancels the top node only when
                // the list has not grown since the last pass.
                int count = this.lstFiles.Children.Count;
                while (this.lstFiles.Children.Count > 0)
                {
                    if (count >= this.lstFiles.Children.Count)
                    {
                        count--;
                        (this.lstFiles.Children[0] as ucChatRightFileTransNode).CancelFileTrans();
                    }

                    count = this.lstFiles.Children.Count;
                }
                return true;
            }
            return false;
        }

        private void MsgEvents_ReceiveMessageEvent(MsgPacket msg)
        {
            // Messages from any other peer are ignored, so each panel handles only its own user's
            // files.
            if (msg.SendID != this.UserID)
            {
                return;
            }
            
            if (msg.Type == MsgType.SendFileRequest)
            {
                string filename = msg.GetFileName();//文件名或图片main  图片名为xx.jpg.mdtemp，以显示直径表情图片
                // A .mdtemp name marks a small file that is fetched without asking. For example,
                // "abc.mdtemp" becomes key "abc" and is saved as ReceiveFiles + "abc.jpg", and its
                // progress goes to SlientFileProgressEvent.
                if (filename.EndsWith(".mdtemp"))
                {
                    //需要自动接收的特别小的文件
                    try
                    {
                        this.SlientFileKeys[msg.ID] = filename = System.IO.Path.GetFileNameWithoutExtension(filename);//移掉.mdtemp
                        MsgSrv.SendFileStartReceNotice(msg.ID, UserConfig.ReceiveFiles + filename + ".jpg", SlientFileProgressEvent);

                    }
                    catch (Exception) { }
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.AddToReceiveFileQueue(msg);
                    }));
                }
            }
            else if (msg.Type == MsgType.SendPictureComplete)//接收到大表情
            {
                //需要直接下载的表情图片
                try
                {
                    string fileKey = System.Text.Encoding.UTF8.GetString(msg.Content);
                    // The key must be non-empty and have no directory part, so the saved file
                    // stays directly under ReceiveFiles; a key such as "a/b" is rejected.
                    if (string.IsNullOrEmpty(fileKey) || fileKey != System.IO.Path.GetFileName(fileKey))
                    {
                        return;
                    }
                    // The image replacement follows the download and is marshaled to the UI
                    // thread.
                    WebAPI.GetClient(120000).DownloadFile(AppUtility.PicHttpServer() + "dGVtcA==_" + fileKey + ".png", UserConfig.ReceiveFiles + fileKey + ".jpg");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ChatUtility.ChatMainControl(this).ReplaceWaitImage(fileKey, true);
                    }));
                }
                catch (Exception) { }
            }
        }

        private void SlientFileProgressEvent(long msgid, int bytePerSecond, long sendLength, long totalLength, string errorMessage)
        {
            try
            {
                // Only the callback where the sent length equals the total acts, and only for a
                // msgid with a recorded key; earlier progress and errorMessage are ignored.
                if (sendLength == totalLength)
                {
                    if (this.SlientFileKeys.ContainsKey(msgid))
                    {
                        string fileKey = this.SlientFileKeys[msgid];
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ChatUtility.ChatMainControl(this).ReplaceWaitImage(fileKey, false);
                        }));
                    }
                }
            }
            catch (Exception) { }
        }

        private void AddToReceiveFileQueue(MsgPacket msg)
        {
            ucChatRightFileTransNode node = new ucChatRightFileTransNode();
            this.lstFiles.Children.Insert(0, node);
            node.InitReceiveFile(msg.ID, this.UserID, msg.GetFileName(), msg.GetFileLength());
            this.SetSaveButtonVisible();
            this.ShowMe();
        }

        public void SetSaveButtonVisible()
        {
            bool hasReceiveFile = false;
            UIElementCollection childs = this.lstFiles.Children;
            for (int i = 0; i < childs.Count; i++)
            {
                // Every child is treated as a transfer node; the button shows if any node is a
                // receive.
                if ((childs[i] as ucChatRightFileTransNode).IsReceiveFile)
                {
                    hasReceiveFile = true;
                }
            }
            if (!hasReceiveFile)
            {
                // Hidden, unlike Collapsed, keeps the button's layout space.
                this.btnSaveAll.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btnSaveAll.Visibility = Visibility.Visible;
            }
        }
        private void ShowMe()
        {
            // Opens the panel only when it is not visible and holds at least one node. It then
            // sets the width to 260, restores a minimized chat window and brings it forward.
            if (this.Visibility != Visibility.Visible)
            {
                if (lstFiles.Children.Count > 0)
                {
                    ChatUtility.ChatControl(this).ShowFileTrans();//右边可见
                    this.Width = 260;
                    frmChat win = Window.GetWindow(this) as frmChat;
                    if (win.WindowState == WindowState.Minimized)
                    {
                        win.WindowState = WindowState.Normal;
                    }
                    win.Show();
                    win.Activate();
                }
            }
        }
        internal void HideMe()
        {
            // Zero width makes DockPanel_SizeChanged narrow the owner and hide the panel.
            this.Width = 0;
            if (this.Visibility != Visibility.Visible)
            {
                ChatUtility.ChatControl(this).HideFileTrans();
            }
        }
        internal void CloseMe()
        {
            MsgEvents.ReceiveMessageEvent -= MsgEvents_ReceiveMessageEvent;
            // Only a panel still wider than zero is collapsed and shrinks the owner; the int cast
            // drops fractions, so a width of 0.5 counts as zero.
            if ((int)this.Width > 0)
            {
                this.Visibility = Visibility.Collapsed;
                ChatUtility.Owner(this).IncreaseFileWidth(false);
            }
        }

        #region UIEvents ////////////////////////////////////////
        private void btnSaveAll_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "请选择接收文件的保存目录：";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Starts from the last index, which holds the oldest node. For example, folder
                    // C:\in and FileName x\a.txt give C:\in\a.txt.
                    for (int i = this.lstFiles.Children.Count - 1; i >= 0; i--)//倒着存
                    {
                        ucChatRightFileTransNode node = this.lstFiles.Children[i] as ucChatRightFileTransNode;
                        if (node != null)
                        {
                            if (node.IsReceiveFile)
                            {
                                node.StartReceiveFile(dlg.SelectedPath + "\\" + System.IO.Path.GetFileName(node.FileName));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop, so nodes after the failing one are not started;
                    // the error message is shown to the user.
                    MessageBoxEx.Show(ex.Message, "收文件", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void btnCancelAll_Click(object sender, RoutedEventArgs e)
        {
            this.CancelAllFileTrans();
        }

        private void DockPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                // The owner grows only when the width increases and narrows on any decrease;
                // reaching zero also hides the panel.
                ChatUtility.Owner(this).IncreaseFileWidth(e.NewSize.Width > e.PreviousSize.Width);

                if ((int)this.Width == 0)
                {
                    ChatUtility.ChatControl(this).HideFileTrans();
                }
            }
        }
        #endregion
    }
}
