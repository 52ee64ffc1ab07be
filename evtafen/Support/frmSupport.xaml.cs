/*
 * Collects a parts-support request (part, model, maker, contact details, description) and a
 * limited number of attachments, then submits it to a web API and uploads each attachment against
 * the ids the server returns. On load, the contact fields are prefilled from the logged-in user on
 * a worker task. Attachments come from a file dialog or from a screen capture pasted from the
 * clipboard into a temp file. Each becomes a ucAttachedFile child of staFileCollections, and the
 * attachment limit is checked against that panel's child count. After a successful submit the form
 * is cleared, temp files are deleted, the window closes and a link to the request is sent as a
 * chat message.
 */
using _SCREEN_CAPTURE;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;

using System.Net;
using System.Web.Script.Serialization;
using Galrarix.B.controls;
using Galrarix.Net.HttpProc;
using Galrarix.Net;
using Galrarix;

namespace Galrarix.B.Support
{
    /// <summary>
    /// frmSupport.xaml 的交互逻辑
    /// </summary>
    public partial class frmSupport : Galrarix.Wpf.Controls.BaseWindow
    {
        /// <summary>
        /// 最多允许上传的附件个数
        /// </summary>
        private int attCount = 6;

        public frmSupport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user lookup runs on a worker task so the window opens without waiting for it. Only
        /// the text box writes are marshalled back through the Dispatcher, and nothing is filled in
        /// when the lookup returns null.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                UserObj obj= User.GetInfo(UserConfig.LoginUserID, DataLevel.Level1, false);
                if (obj != null)
                {
                    this.Dispatcher.Invoke(new Action(() => 
                    {
                        txtCustomerName.Text = obj.RealName;//客户姓名
                        txtTelephone.Text = obj.Phone;//客户电话
                        txtCompanyName.Text = obj.CompanyName;//企业名称
                    }));
                }
            });
        }

        private void btnScreenshot_Click(object sender, RoutedEventArgs e)
        {
            // The limit compares the attachment panel's current child count with attCount, so with
            // 6 a capture is allowed while 0 to 5 attachments exist.
            if (staFileCollections.Children.Count < attCount)
            {
                try
                {
                    // The window hides so it does not appear in the captured image.
                    // M_capture_FormClosed makes it visible again when the capture form closes,
                    // whatever the capture result.
                    this.Hide();
                    FrmCapture m_capture = new FrmCapture();
                    m_capture.FormClosed += new System.Windows.Forms.FormClosedEventHandler(M_capture_FormClosed);
                    m_capture.Show();
                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show(ex.Message, "截屏", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                MessageBoxEx.Show(string.Format("附件应少于等于{0}个！", attCount-1), "截屏", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void M_capture_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Visible;
                // Only an OK result pastes. Any exception here is swallowed, so a failed paste
                // leaves the attachment list unchanged.
                bool isOk = (sender as FrmCapture).DialogResult == System.Windows.Forms.DialogResult.OK ? true : false;
                if (isOk)
                {
                    Paste();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 将截图粘贴到附件列表中：
        /// 如果剪贴板内容为图片，则将其保存为临时文件，然后生成ucAttachedFile(临时文件),最后添加到附件列表中。
        /// </summary>
        private void Paste()
        {
            if (Clipboard.ContainsImage())
            {
                //说明：如果直接使用BitmapSource生成Image时，Image有内容，但保存为文件时，内容全黑
                System.Windows.Interop.InteropBitmap bs = (System.Windows.Interop.InteropBitmap)Clipboard.GetImage();
                int width = bs.PixelWidth;
                int height = bs.PixelHeight;
                // Stride is the row width in bytes, rounded up to a 4-byte boundary. Because +
                // binds tighter than &, width 100 at 32 bits per pixel gives 3200 + 31 = 3231,
                // masked down to 3200 bits, then shifted right by 3 to give 400 bytes.
                int stride = (width * bs.Format.BitsPerPixel + 31 & ~31) >> 3;

                byte[] pixels = new byte[stride * height];
                bs.CopyPixels(pixels, stride, 0);

                // The target bitmap is fixed at 32 bpp ARGB, and the raw bytes are copied straight
                // into its locked buffer, so the clipboard pixel layout has to match that format.
                System.Drawing.Bitmap image = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Imaging.BitmapData bData = image.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                System.Runtime.InteropServices.Marshal.Copy(pixels, 0, bData.Scan0, pixels.Length);

                // UnlockBits has to come before Save so the copied pixels are committed to the
                // bitmap.
                image.UnlockBits(bData);

                // A GUID name keeps each capture's temp file unique. The control is built with
                // isTemp true, so clearData deletes this file later.
                string fileName = Path.GetTempPath() + Guid.NewGuid().ToString("N") + ".jpg";
                image.Save(fileName);//保存成文件，用于预览
                image.Dispose();

                ucAttachedFile ua = new ucAttachedFile(fileName, true);
                // AttachedFile is null when the file could not be read; in that case the control
                // is dropped and does not count toward the limit.
                if (ua.AttachedFile != null)
                {
                    ua.Margin = new Thickness(2, 1, 2, 1);
                    staFileCollections.Children.Add(ua);
                }
            }
        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            // index starts at the current attachment count and grows only when a file yields a
            // non-null AttachedFile, so unreadable selections do not use up slots.
            bool isOver = false;
            int index = 0;
            string[] fileFullNames = null;
            ucAttachedFile af = null;

            index = staFileCollections.Children.Count;
            if (index < attCount)
            {
                // 配置Open File对话框
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.Filter = "All files (*.*)|*.*";
                open.RestoreDirectory = true;
                open.Multiselect = true;

                // 显示Open File对话框
                if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileFullNames = open.FileNames;
                    if (fileFullNames != null)
                    {
                        foreach (string fileFullName in fileFullNames)
                        {
                            // Files are taken in dialog order until the limit is reached. The
                            // first file that does not fit stops the loop and sets isOver, while
                            // the files already added stay. For example, with 4 attachments
                            // present and 3 files chosen, two are added and the warning is shown.
                            if (index < attCount)
                            {
                                af = new ucAttachedFile(fileFullName);
                                if (af.AttachedFile != null)
                                {
                                    af.Margin = new Thickness(2, 1, 2, 1);
                                    staFileCollections.Children.Add(af);
                                    index += 1;
                                }
                            }
                            else
                            {
                                isOver = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // The list is already at the limit, so the dialog is not shown and only the
                // warning appears.
                isOver = true;
            }

            if (isOver)
            {
                MessageBoxEx.Show(string.Format("附件应少于等于{0}个！", attCount - 1), "添加附件", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            frmWait wait = null;
            string url = string.Empty;
            string caption = string.Empty;
            SupportModelObj supportObj = null;
            List<AttachObj> listAttObj = null;
            ucAttachedFile uf = null;
            SupportAttachObj attach = null;
            List<SupportAttachObj> listAttach = null;
            string strObj = string.Empty;
            string strUrl = string.Empty;
            JsonObj jsonObj = null;
            string msg = string.Empty;

            string partName = txtPartsName.Text.Trim();
            string model = txtModel.Text.Trim();
            string manuf = txtManufactor.Text.Trim();
            string cusName = txtCustomerName.Text.Trim();
            string phone = txtTelephone.Text.Trim();
            string company = txtCompanyName.Text.Trim();
            string desc = txtDescription.Text.Trim();

            // Fields are checked in form order, and the first empty one stops the submit. Company
            // name and description may be left empty.
            if (string.IsNullOrEmpty(partName))
            {
                Galrarix.MessageBoxEx.Show("请输入 配件名称 ！", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(model))
            {
                Galrarix.MessageBoxEx.Show("请输入 型号 ！", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(manuf))
            {
                Galrarix.MessageBoxEx.Show("请输入 生产单位 ！", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrEmpty(cusName))
            {
                Galrarix.MessageBoxEx.Show("请输入 名称 ！", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(phone))
            {
                Galrarix.MessageBoxEx.Show("请输入 电话 ！", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string strDownHS = string.Empty;
            string strQuery = string.Empty;
            string id = "0";
            string[] arrSubId = null;

            supportObj = new SupportModelObj();
            supportObj.UserID = UserConfig.LoginUserID.ToString();
            supportObj.AskProdName = partName;
            supportObj.AskSkuName = model;
            supportObj.ModelCompName = manuf;
            supportObj.AskUserName = cusName;
            supportObj.AskPhone = phone;
            supportObj.AskCompName = company;
            supportObj.Description = desc;

            Galrarix.Net.HttpProc.WebClient client = Galrarix.Net.WebAPI.GetClient(500000);

            //收集附件信息
            listAttObj = new List<AttachObj>();
            // Attachments are read in panel order. This order has to match the sub-ids the server
            // returns, because the uploads later pair listAttObj[i] with arrSubId[i].
            foreach (object item in staFileCollections.Children)
            {
                uf = item as ucAttachedFile;
                if (uf != null)
                {
                    listAttObj.Add(uf.AttachedFile);
                }
            }

            listAttach = new List<SupportAttachObj>();
            // Only metadata goes into the JSON request: the file name, the size in megabytes with
            // two decimals (1572864 bytes gives "1.50M"), and the extension without its dot.
            foreach (AttachObj att in listAttObj)
            {
                if (att != null)
                {
                    attach = new SupportAttachObj();
                    attach.AttachName = att.FileName;
                    attach.AttachSize = string.Format("{0}M", att.SizeUnitM.ToString("0.00"));
                    attach.AttachType = att.Extension;
                    listAttach.Add(attach);
                }
            }

            strObj = getJsonInfo(supportObj, listAttach);
            strUrl = InterfaceUrl.GetApiUrl(InterfaceUrl.IModelInfoSubmit);
            client = Galrarix.Net.WebAPI.GetClient(500000);

            try
            {
                // The post and the uploads run on a worker task, and every UI access goes through
                // Dispatcher.Invoke. borMain is disabled while the request runs so the form cannot
                // be submitted again.
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        wait = new frmWait("数据提交中...");
                        wait.Owner = this;
                        wait.Show();
                        borMain.IsEnabled = false;
                    }));

                    try
                    {
                    jsonObj = Galrarix.Net.WebAPI.Post(strUrl, strObj);
                    // A State of "1" means the record was saved. Data holds the record id, and
                    // Attachs holds a comma-separated list of sub-ids, one per attachment.
                    if (MdConvert.ToString(jsonObj.Get("State"), "") == "1")
                    {
                        id = MdConvert.ToString(jsonObj.Get("Data"), "");
                        arrSubId = MdConvert.ToString(jsonObj.Get("Attachs"), "").Split(',');
                        // Uploads run only when the counts agree. With no attachments, splitting
                        // an empty string yields one empty element, so 0 differs from 1 and no
                        // upload is attempted.
                        if (arrSubId != null && listAttObj.Count == arrSubId.Length)
                        {
                            //依次上传附件
                            for (int i = 0; i < arrSubId.Length; i++)
                            {
                                // Each upload URL carries the record id, that attachment's sub-id
                                // and its extension. A reply whose State is not "1" shows a
                                // warning, and the loop carries on with the next file.
                                strQuery = "id=" + id + "&subid=" + arrSubId[i] + "&type=" + listAttObj[i].Extension;
                                strDownHS = InterfaceUrl.GetDownHS(InterfaceUrl.IUpload, InterfaceUrl.IModelEnclosureKey, strQuery);
                                string uploadResult = client.UploadFile(strDownHS, "file1=" + listAttObj[i].FullPath);
                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                if (serializer.Deserialize<Dictionary<string, object>>(uploadResult)["State"].ToString() != "1")
                                {
                                    msg = MdConvert.ToString(jsonObj.Get("Message"), "");
                                    this.Dispatcher.Invoke(new Action(() => Galrarix.MessageBoxEx.Show(msg, "附件上传", MessageBoxButton.OK, MessageBoxImage.Warning)));
                                }
                            }
                        }

                        // The wait window closes before the form is cleared and closed. The chat
                        // link is built from the record id, and caption is still empty at this
                        // point.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wait != null)
                            {
                                wait.Close();
                            }
                            borMain.IsEnabled = true;
                        }));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            clearData();
                            this.Close();
                            url = InterfaceUrl.GetShowMsg(InterfaceUrl.IShowModelSupport, "id=" + id);
                            sendMessage(url, caption, "fw@10000");
                        }));
                    }
                    else
                    {
                        // A State other than "1" only restores the form, leaving all input in
                        // place so the user can try again.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wait != null)
                            {
                                wait.Close();
                            }
                            borMain.IsEnabled = true;
                        }));
                    }
                    }
                    catch (Exception)
                    {
                        // Any exception from the post or the uploads ends up here, including a
                        // reply without the expected keys, and only restores the form.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (wait != null)
                            {
                                wait.Close();
                            }
                            borMain.IsEnabled = true;
                        }));
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 将配件信息和附件信息序列化为JSON字符串
        /// </summary>
        private string getJsonInfo(SupportModelObj model, List<SupportAttachObj> listAttach)
        {
            // The result is an object with a Model key and an Attachs array of per-file
            // dictionaries. A null argument simply leaves its key out.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            if (model != null)
            {
                dic.Add("Model", model.ToDictionary());
            }
            if (listAttach != null)
            {
                List<Dictionary<string, string>> attachs = new List<Dictionary<string, string>>();
                foreach (SupportAttachObj attach in listAttach)
                {
                    attachs.Add(attach.ToDictionary());
                }
                dic.Add("Attachs", attachs);
            }
            return new JavaScriptSerializer().Serialize(dic);
        }

        /// <summary>
        /// Empties the text inputs except description, and removes every ucAttachedFile from the
        /// panel, first deleting its file when it is a temp capture.
        /// </summary>
        private void clearData()
        {
            ucAttachedFile uf = null;

            this.txtPartsName.Text = string.Empty;
            this.txtModel.Text = string.Empty;
            this.txtManufactor.Text = string.Empty;
            this.txtCustomerName.Text = string.Empty;
            this.txtTelephone.Text = string.Empty;
            this.txtCompanyName.Text = string.Empty;

            for (int i = 0; i < this.staFileCollections.Children.Count; i++)
            {
                uf = this.staFileCollections.Children[i] as ucAttachedFile;
                if (uf != null)
                {
                    if (uf.AttachedFile != null&&uf.IsTemp)
                    {
                        File.Delete(uf.AttachedFile.FullPath);
                    }
                    // i-- cancels the loop's increment, so the child that moves into position i
                    // after RemoveAt is not skipped. Children of other types stay in place.
                    this.staFileCollections.Children.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// The message text is a formatting prefix followed by [url][caption]. Sending the message
        /// and recording the chat history run as two independent tasks, so neither waits for the
        /// other.
        /// </summary>
        private void sendMessage(string url, string caption = null, string melvaria = "fw@10000")
        {
            int UserID = 0;
            string strMsg = string.Empty;
            UserObj friend = null;
            ChatHistoryObj message = null;
            // friend has to be non-null, because its ID is read on the next line.
            friend = User.GetUserObjLevel1ByMelvaria(melvaria);
            UserID = friend.ID;
            strMsg = "[微软雅黑_12_0_0_0_0,255_0_0_0]";
            strMsg += string.Format("[{0}][{1}]", url, caption);
            Task.Factory.StartNew(() =>
            {
                Galrarix.Net.MsgSrv.SendMessage(Galrarix.Net.MsgType.RepairLinkRequest, UserID, strMsg, null);
            });
            Task.Factory.StartNew(() =>
            {
                // The history record is written only when both the target and the logged-in user
                // have positive ids. A failure while building or storing it is swallowed, and the
                // chat-window step below still runs.
                if (UserID > 0 && UserConfig.LoginUserID > 0)
                {
                    try
                    {
                        message = new ChatHistoryObj();
                        message.MessageType = MessageType.SupportModel;
                        message.Content = strMsg;
                        message.MessageDirect = MessageDirect.Go;
                        message.Status = (int)MessageState.Sending;
                        message.RecordTime = DateTime.Now;
                        message.FilePath = "";
                        message.TargetUserCompID = friend == null ? 0 : friend.CompID;
                        message.TargetUserCompName = friend == null ? "" : friend.CompanyName;
                        message.TargetUserId = UserID;
                        message.TargetUserName = friend == null ? Galrarix.Net.LanUserQueue.Get(UserID).Address.ToString() : friend.ViewName;
                        message.TargetUserMelvaria = friend == null ? Galrarix.Net.LanUserQueue.Get(UserID).Address.ToString() : friend.MelvariaNumber;
                        ChatHistory.AddMsgRecord(message);
                    }
                    catch (Exception)
                    {
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // If a chat with this user is already open, the record is passed to it
                        // through CommonDeleteEvent.EReadRecord; otherwise a new chat with the
                        // user is started.
                        if (ChatUtility.IsOpenedChatForm(UserID))
                        {
                            CommonDeleteEvent.EReadRecord(message);
                        }
                        else
                        {
                            ChatUtility.StartChat(friend.ID, 0);
                        }
                    }));
                }
            });
        }

        /// <summary>
        /// Closes the window without submitting anything.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
