using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 文件传输项: one file sent to or offered by the chat's user, in ucChatRightFile's list. It leaves the list when
    /// the transfer ends (done, cancelled by either side, or failed) and writes the outcome into the chat record and
    /// the history.
    /// </summary>
    public partial class ucChatRightFileTransNode : UserControl
    {
        private long msgId;
        private int userId;
        private long length;
        private bool ended;

        public ucChatRightFileTransNode()
        {
            InitializeComponent();
        }

        public bool IsReceiveFile { get; private set; }

        /// <summary>
        /// 文件名: the path being sent, or the name of the offered file.
        /// </summary>
        public string FileName { get; private set; }

        public void SendFile(int userId, string path)
        {
            this.userId = userId;
            this.FileName = path;
            this.IsReceiveFile = false;
            this.txtName.Text = Path.GetFileName(path);
            this.btnReceive.Visibility = Visibility.Collapsed;
            this.btnSaveAs.Visibility = Visibility.Collapsed;
            this.txtStatus.Text = "等待对方接收...";
            // The offer waits for the peer's answer, so it is made off the UI thread.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.msgId = MsgSrv.SendFileSendNotice(path, userId, FileProgressEvent);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(new Action(() => { this.txtStatus.Text = ex.Message; }));
                }
            });
        }

        public void InitReceiveFile(long msgId, int userId, string fileName, long length)
        {
            this.msgId = msgId;
            this.userId = userId;
            this.FileName = fileName;
            this.length = length;
            this.IsReceiveFile = true;
            this.txtName.Text = fileName;
            this.txtStatus.Text = MdConvert.FormatFileLength(length);
        }

        /// <summary>
        /// Accepts the offered file into savePath.
        /// </summary>
        public void StartReceiveFile(string savePath)
        {
            AppUtility.CreateDirectory(Path.GetDirectoryName(savePath));
            this.FileName = savePath;
            this.btnReceive.Visibility = Visibility.Collapsed;
            this.btnSaveAs.Visibility = Visibility.Collapsed;
            MsgSrv.SendFileStartReceNotice(this.msgId, savePath, FileProgressEvent);
        }

        /// <summary>
        /// Cancels the transfer and leaves the list at once (CancelAllFileTrans waits for that on the UI thread).
        /// </summary>
        public void CancelFileTrans()
        {
            if (this.msgId != 0)
            {
                MsgSrv.CancelFileTrans(this.msgId, !this.IsReceiveFile);
            }
            End(true, true);
        }

        private void FileProgressEvent(long msgid, int bytePerSecond, long sendLength, long totalLength, string errorMessage)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.ended)
                {
                    return;
                }
                if (errorMessage != null)
                {
                    this.txtStatus.Text = errorMessage;
                    this.msgId = 0;
                    return;
                }
                // -1: the other side cancelled; -2: this side did (already handled by CancelFileTrans).
                if (bytePerSecond == -1 || bytePerSecond == -2)
                {
                    End(true, bytePerSecond == -2);
                    return;
                }
                if (sendLength == totalLength)
                {
                    End(false, false);
                    return;
                }
                this.progress.Value = totalLength > 0 ? sendLength * 100d / totalLength : 0;
                this.txtStatus.Text = MdConvert.FormatFileLength(sendLength) + "/" + MdConvert.FormatFileLength(totalLength)
                    + "  " + MdConvert.FormatFileLength(bytePerSecond) + "/s";
            }));
        }

        /// <summary>
        /// Reports the outcome to the chat (a file bubble, or a cancel notice), saves it in the history and leaves the
        /// list; an empty list hides the file panel.
        /// </summary>
        private void End(bool isCancel, bool isDriving)
        {
            this.ended = true;
            ucChatRightFile panel = null;
            ucChatMain main = null;
            try
            {
                panel = ChatUtility.ChatControl(this).chatFile;
                main = ChatUtility.ChatMainControl(this);
            }
            catch (Exception) { }
            if (main != null)
            {
                main.AppendFileCompletedToBox(this.FileName, this.IsReceiveFile ? this.userId : UserConfig.LoginUserID, isCancel, !this.IsReceiveFile, isDriving);
            }
            AddRecord(isCancel);
            Panel list = this.Parent as Panel;
            if (list != null)
            {
                list.Children.Remove(this);
            }
            if (panel != null)
            {
                panel.SetSaveButtonVisible();
                if (panel.lstFiles.Children.Count == 0)
                {
                    panel.HideMe();
                }
            }
        }

        private void AddRecord(bool isCancel)
        {
            int target = this.userId;
            if (target <= 0 || UserConfig.LoginUserID <= 0)
            {
                return;
            }
            ChatHistoryObj record = new ChatHistoryObj
            {
                Content = "",
                FilePath = this.FileName,
                MessageType = isCancel ? MessageType.FileCancel : MessageType.File,
                MessageDirect = this.IsReceiveFile ? MessageDirect.Come : MessageDirect.Go,
                Status = (int)MessageState.ReceiveComplete,
                RecordTime = DateTime.Now,
                TargetUserId = target
            };
            Task.Factory.StartNew(() =>
            {
                try
                {
                    UserObj obj = User.GetInfo(target);
                    record.TargetUserName = obj.ViewName;
                    record.TargetUserMelvaria = obj.MelvariaNumber;
                    record.TargetUserCompID = obj.CompID;
                    record.TargetUserCompName = obj.CompanyName;
                    ChatHistory.AddMsgRecord(record);
                }
                catch (Exception) { }
            });
        }

        private void btnReceive_Click(object sender, RoutedEventArgs e)
        {
            Receive(UserConfig.ReceiveFiles + Path.GetFileName(this.FileName));
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = Path.GetFileName(this.FileName);
            if (dialog.ShowDialog() == true)
            {
                Receive(dialog.FileName);
            }
        }

        private void Receive(string savePath)
        {
            try
            {
                StartReceiveFile(savePath);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "收文件", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelFileTrans();
        }
    }
}
