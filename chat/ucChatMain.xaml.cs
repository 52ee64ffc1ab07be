/*
 * Hosts one chat conversation: it shows received and stored messages in txtMsgRecord and sends
 * what the user writes in txtMsgWrite. Init fixes the partner and company IDs and then loads
 * history, or for a company-only view shows a welcome block and locks input. Incoming packets
 * arrive through MsgEvents.ReceiveMessageEvent and read records through
 * CommonDeleteEvent.EventReadRecord; both are marshalled onto the UI thread with
 * Dispatcher.Invoke. Outgoing text, images and shakes go to MsgSrv on background tasks. Font and
 * color choices are saved as one string in UserConfig.FontConfig, which SetFontConfig parses back
 * when history loads.
 */
using Galrarix;
using Galrarix.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading.Tasks;
using System.IO;
using _SCREEN_CAPTURE;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;


namespace Galrarix.B
{
    public partial class ucChatMain : UserControl
    {
        /// <summary>
        /// Emotion picker window, created on first use in btnToolFace_Click and then reused, so its
        /// event handler is attached only once.
        /// </summary>
        frmEmotion frmEmotion;
        /// <summary>
        /// Re-enables shaking 30 seconds after a shake is sent; its Elapsed handler is attached in
        /// Init and runs on a thread-pool thread.
        /// </summary>
        System.Timers.Timer shaketimer = new System.Timers.Timer();
        /// <summary>
        /// Throttle flag for sending shakes: cleared when a shake goes out and set again by the
        /// timer.
        /// </summary>
        bool IsEnabledShakeBtn = true;
        /// <summary>
        /// Replaced with a new ToolTip each time a warning is shown next to a button.
        /// </summary>
        private ToolTip tool = new ToolTip();    


        public ucChatMain()
        {
            InitializeComponent();
        }

        /// <summary>
        ///接受聊天的用户
        /// </summary>
        public int UserID
        {
            set;
            get;
        }

        /// <summary>
        ///接受聊天用户的公司ID
        /// </summary>
        public int CompID
        {
            set;
            get;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(int userId, int compId)
        {
            // Rules by ID: a non-zero userId subscribes to incoming messages, a positive userId
            // loads stored history, and userId 0 with a positive compId shows the company welcome
            // with input disabled. A negative userId subscribes but loads nothing.
            this.UserID = userId;
            this.CompID = compId;
            // 30 000 ms between sending one shake and allowing the next.
            shaketimer.Interval = 1000 * 30;
            shaketimer.Elapsed += new System.Timers.ElapsedEventHandler(IsEnabledShake);

            if (userId != 0)
            {
                MsgEvents.ReceiveMessageEvent += new ReceiveMessageEventHandler(this.MsgEvents_ReceiveMessageEvent);
            }

            // Any exception from loading history or from parsing the font config is swallowed
            // here, so the control still opens with an empty record box.
            if (userId > 0)
            {
                try
                {
                    LoadUserChatHistory();
                }
                catch (Exception)
                { }
            }
            else if (userId == 0 && compId > 0)
            {
                // The welcome view shows a company only, so there is no partner to write to and
                // the input controls are switched off.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.LoadCompanyWelcome(compId);
                    this.SetMsgEnabled();

                }));
            }
        }

        /// <summary>
        /// Runs once per sent shake because the timer is stopped before the flag is reset.
        /// </summary>
        private void IsEnabledShake(object sender, System.Timers.ElapsedEventArgs e)
        {
            shaketimer.Stop();
            IsEnabledShakeBtn = true;
        }

        /// <summary>
        /// 不允许发自己的消息
        /// </summary>
        void SetMsgEnabled()
        {
            // Disables the input box, the toolbar panel and the send button, so none of the
            // toolbar or send handlers can be reached.
            txtMsgWrite.IsEnabled = false;
            panelcenter.IsEnabled = false;
            btnSendMessage.IsEnabled = false;
        }

        /// <summary>
        /// 离开当前聊天界面前
        /// </summary>
        public void StopReceiveMessage()
        {
            // Removing a newly created delegate still detaches the handler, because delegates
            // compare equal when target and method match. Without this call the event keeps
            // routing packets to this control.
            MsgEvents.ReceiveMessageEvent -= new ReceiveMessageEventHandler(this.MsgEvents_ReceiveMessageEvent);
        }

        /// <summary>
        /// 加载聊天记录
        /// </summary>
        void LoadUserChatHistory()
        {
            //移除未读消息
            TempMessage.ExistNoReadMessageUsers.Remove(this.UserID);

            //已读消息
            List<ChatHistoryObj> last = ChatHistory.GetTopCountReadMsg(this.UserID, 5);
            // Shows up to the five latest read messages first, then the unread ones below them, so
            // the record ends with the newest content.
            if (last != null && last.Count > 0)
            {
                foreach (ChatHistoryObj msg in last)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        RichTextBoxMethod.AppendMessage(this.txtMsgRecord, msg, this.CompID, IsHistory: true);
                    }));

                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txtMsgRecord.ScrollToEnd();
                }));
            }

            // Each unread message is shown and then marked with status 1 one at a time; a failed
            // status update is ignored, and that message counts as unread again on the next load.
            List<ChatHistoryObj> notreadlast = ChatHistory.GetNoReadChatList(this.UserID);
            if (notreadlast != null && notreadlast.Count > 0)
            {
                foreach (ChatHistoryObj msg in notreadlast)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        RichTextBoxMethod.AppendMessage(this.txtMsgRecord, msg, this.CompID, IsHistory: true);
                    }));

                    try
                    {
                        ChatHistory.UpdateMsgStatus(msg.MsgID, 1);
                    }
                    catch (Exception) { }
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txtMsgRecord.ScrollToEnd();
                }));
            }

            // Focus and the saved font style are applied last, after all history is in the record
            // box.
            this.Dispatcher.Invoke(new Action(() =>
            {
                txtMsgWrite.Focus();
                SetFontConfig();
            }));
        }

        public void ReadRecord(object obj)
        {
            // Only records for the partner of this control are shown; other records and
            // non-ChatHistoryObj arguments are ignored.
            ChatHistoryObj model = obj as ChatHistoryObj;
            if (model != null && UserID == model.TargetUserId)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    RichTextBoxMethod.AppendMessage(this.txtMsgRecord, model, this.CompID, IsHistory: true);

                }));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    txtMsgRecord.ScrollToEnd();
                }));
            }
        }

        /// <summary>
        /// 设置字体的配置信息
        /// </summary>
        void SetFontConfig()
        {
            //创建消息框的样式
            if (UserConfig.FontConfig == null || UserConfig.FontConfig == "")
            {
                // Format: family_size_bold_italic_strike_underline,alpha_red_green_blue, with
                // flags "1" or "0" and colors as decimal numbers.
                UserConfig.FontConfig = "微软雅黑_12_0_0_0_0,255_0_0_0";
            }
            // The string must have a comma and at least six font parts and four color parts;
            // otherwise indexing or int.Parse throws to the caller.
            string[] layout = UserConfig.FontConfig.Split(',');
            string[] font = layout[0].Split('_');
            string[] fontcolor = layout[1].Split('_');
            // Converts the decimal color parts to a hex string, ignoring alpha: "255_18_52_86"
            // gives "#123456", and the default "255_0_0_0" gives "#000000".
            string colorStr = "#" + int.Parse(fontcolor[1]).ToString("x2")
                + int.Parse(fontcolor[2]).ToString("x2")
                + int.Parse(fontcolor[3]).ToString("x2");

            // A new Style replaces any earlier style on txtMsgWrite, including a Foreground set
            // directly by the color button.
            Style style = new Style(typeof(RichTextBox));
            style.Setters.Add(new Setter(RichTextBox.FontFamilyProperty, new FontFamily(font[0])));
            // Parsed with the invariant culture to match the way btnToolFont_Click writes the
            // size, so "10.5" reads the same on any system locale.
            style.Setters.Add(new Setter(RichTextBox.FontSizeProperty, double.Parse(font[1], CultureInfo.InvariantCulture)));
            if (font[2] == "1")
            {
                style.Setters.Add(new Setter(RichTextBox.FontWeightProperty, FontWeights.Bold));
            }
            if (font[3] == "1")
            {
                style.Setters.Add(new Setter(RichTextBox.FontStyleProperty, FontStyles.Italic));
            }
            // Index 4 is strikethrough and index 5 is underline, the same order in which
            // btnToolFont_Click writes them.
            if (font[4] == "1")
            {
                style.Setters.Add(new Setter(Paragraph.TextDecorationsProperty, TextDecorations.Strikethrough));
            }
            if (font[5] == "1")
            {
                style.Setters.Add(new Setter(Paragraph.TextDecorationsProperty, TextDecorations.Underline));
            }
            Color color = (Color)ColorConverter.ConvertFromString(colorStr);
            style.Setters.Add(new Setter(RichTextBox.ForegroundProperty, new SolidColorBrush(color)));

            this.txtMsgWrite.Style = style;
        }

        /// <summary>
        /// Embeds a ucChatMainWelcome control for the company as a UI element inside a new
        /// paragraph of the record document.
        /// </summary>
        void LoadCompanyWelcome(int compid)
        {
            Paragraph p = new Paragraph();
            ucChatMainWelcome ucWelcome = new ucChatMainWelcome(compid);
            p.Inlines.Add(new InlineUIContainer(ucWelcome));
            this.txtMsgRecord.Document.Blocks.Add(p);
        }

        /// <summary>
        /// Handles packets from every sender; anything not sent by this control's partner is
        /// ignored. All exceptions are swallowed, so a bad packet never reaches the raiser of the
        /// event.
        /// </summary>
        void MsgEvents_ReceiveMessageEvent(MsgPacket msg)
        {
            try
            {
                if (UserID != msg.SendID)
                    return;

                if (msg.Type == MsgType.Text)
                {
                    // Empty text packets are dropped before decoding.
                    if (msg.Content == null || msg.Content.Length == 0)
                    {
                        return;
                    }
                    this.ReceiveTextMessage(msg);
                }
                else if (msg.Type == MsgType.Shake)
                {
                    // When UserConfig.Shake equals 1 an incoming shake is ignored; otherwise the
                    // shake runs through the dispatcher.
                    if (UserConfig.Shake == 1)
                        return;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ShakeWindow();
                    }));
                }
                else if (msg.Type == MsgType.ModelMessage2)
                {
                    this.ReceiveModelMessage(msg);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 接收对方发来的智能模板消息
        /// </summary>
        void ReceiveModelMessage(MsgPacket msg)
        {
            // The content is decoded as UTF-8 and then stored and shown as a text-type record.
            string content = Encoding.UTF8.GetString(msg.Content);
            string username = "";
            UserObj obj = null;
            ChatHistoryObj chatObj = new ChatHistoryObj { Content = content };

            // Only positive sender IDs are looked up and written to history; for other IDs,
            // chatObj holds only the content and is shown with company ID 0. UserID equals
            // msg.SendID here because of the filter in the event handler.
            if (msg.SendID > 0)
            {
                // User.GetInfo is used without a null check, so an unknown user throws; the
                // exception is caught by MsgEvents_ReceiveMessageEvent and nothing is shown.
                obj = User.GetInfo(UserID);
                username = obj.ViewName;

                chatObj.Content = content;
                chatObj.MessageDirect = MessageDirect.Come;
                chatObj.Status = (int)MessageState.ReceiveComplete;
                chatObj.RecordTime = DateTime.Now;
                chatObj.FilePath = "";
                chatObj.TargetUserCompID = obj.CompID;
                chatObj.TargetUserCompName = obj.CompanyName;
                chatObj.TargetUserId = UserID;
                chatObj.TargetUserName = username;
                chatObj.TargetUserMelvaria = obj.MelvariaNumber;
                chatObj.MessageType = MessageType.Text;

                ChatHistory.AddMsgRecord(chatObj);
            }

            // Display runs on the UI thread even when storing was skipped, and display errors are
            // swallowed on their own.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    RichTextBoxMethod.AppendMessage(this.txtMsgRecord, chatObj, (int)(obj == null ? 0 : obj.CompID), false);
                }
                catch (Exception)
                { }
            }));
        }

        /// <summary>
        /// 接收对方发来的文本消息
        /// </summary>
        void ReceiveTextMessage(MsgPacket msg)
        {
            // Same flow as ReceiveModelMessage, but the record is written in place, and for
            // non-positive sender IDs the name is the peer's IP address from LanUserQueue.
            string text = Encoding.UTF8.GetString(msg.Content);
            string username = "";
            UserObj obj = null;

            if (msg.SendID > 0)
            {
                obj = User.GetInfo(UserID);
                username = obj.ViewName;
                //添加消息记录
                ChatHistory.AddMsgRecord(new ChatHistoryObj
                {
                    Content = text,
                    MessageDirect = MessageDirect.Come,
                    Status = (int)MessageState.ReceiveComplete,
                    RecordTime = DateTime.Now,
                    FilePath = "",
                    TargetUserCompID = obj.CompID,
                    TargetUserCompName = obj.CompanyName,
                    TargetUserId = UserID,
                    TargetUserName = username,
                    TargetUserMelvaria = obj.MelvariaNumber
                });
            }
            else
            {
                // LanUserQueue maps the sender ID to an IPEndPoint; when it is not found the name
                // stays empty.
                System.Net.IPEndPoint iend = LanUserQueue.Get(msg.SendID);
                if (iend != null)
                {
                    username = iend.Address.ToString();
                }
            }

            // The text is shown with the time of receipt (DateTime.Now), not any sending time, and
            // the partner's company ID, or 0 when no user info was loaded.
            this.Dispatcher.Invoke(new Action(() =>
            {
                //将消息打印到聊天框中
                try
                {
                    RichTextBoxMethod.AppendTextMessage(this.txtMsgRecord, text, UserID, DateTime.Now, false, (int)(obj == null ? 0 : obj.CompID), false);
                }
                catch (Exception)
                { }
            }));
        }

        /// <summary>
        /// 手动接收窗口震动
        /// </summary>
        void ShakeWindow()
        {
            try
            {
                // Passes the result of ChatUtility.StartChat for this partner to
                // AppUtility.ShakeWindow; any failure is ignored, so a shake may not show at all.
                AppUtility.ShakeWindow(ChatUtility.StartChat(this.UserID, this.CompID));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 等待图片替换
        /// </summary>
        /// <param name="fileKey">文件的key</param>
        public void ReplaceWaitImage(string fileKey, bool IsNet)
        {
            try
            {
                // Can be called from any thread; the image swap runs on the UI thread, and
                // failures are ignored.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    RichTextBoxMethod.ReplaceImage(this.txtMsgRecord, fileKey, IsNet);
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <param name="IsDriving">是否直连</param>
        public void AppendFileCompletedToBox(string fileName, int userid, bool IsCancel, bool isSend, bool IsDriving)
        {
            try
            {
                // A cancelled transfer appends a cancel notice and stops there, so no file message
                // is added for it.
                if (IsCancel)
                {
                    RichTextBoxMethod.AppendFileCancelMessage(txtMsgRecord, fileName, DateTime.Now, isSend, IsDriving);
                    return;
                }

                // Touches txtMsgRecord directly without the dispatcher, so it must be called on
                // the UI thread; errors are swallowed.
                RichTextBoxMethod.AppendFileMessage(txtMsgRecord, fileName, userid, DateTime.Now, isSend, CompID);
            }
            catch (Exception)
            {
            }
        }

        #region 工具栏里的东西

        /// <summary>
        /// 字体
        /// </summary>
        private void btnToolFont_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms font dialog; only family, size, bold, italic, underline and
            // strikeout are taken from its result.
            using (System.Windows.Forms.FontDialog fDialog = new System.Windows.Forms.FontDialog()
            {
                AllowScriptChange = false
                ,
                AllowVerticalFonts = false
                ,
                AllowVectorFonts = false
                ,
                ShowColor = true
                ,
                ShowEffects = false
            })
            {
                if (System.Windows.Forms.DialogResult.OK == fDialog.ShowDialog())
                {
                    System.Drawing.Font f = fDialog.Font;
                    StringBuilder sb = new StringBuilder();
                    //创建消息框的样式
                    Style style = new Style(typeof(RichTextBox));
                    style.Setters.Add(new Setter(RichTextBox.FontFamilyProperty, new FontFamily(f.FontFamily.Name)));
                    // System.Drawing font size is given to the WPF FontSize as is.
                    style.Setters.Add(new Setter(RichTextBox.FontSizeProperty, (double)f.Size));
                    if (f.Bold)
                    {
                        style.Setters.Add(new Setter(RichTextBox.FontWeightProperty, FontWeights.Bold));
                    }
                    if (f.Italic)
                    {
                        style.Setters.Add(new Setter(RichTextBox.FontStyleProperty, FontStyles.Italic));
                    }
                    if (f.Underline)
                    {
                        style.Setters.Add(new Setter(Paragraph.TextDecorationsProperty, TextDecorations.Underline));
                    }
                    if (f.Strikeout)
                    {
                        style.Setters.Add(new Setter(Paragraph.TextDecorationsProperty, TextDecorations.Strikethrough));
                    }
                    this.txtMsgWrite.Style = style;
                    // The color part is always written as 255_0_0_0, so the saved color returns to
                    // black after a font change. Example: Arial 10.5 bold gives
                    // "Arial_10.5_1_0_0_0,255_0_0_0".
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}_{3}_{4}_{5},255_0_0_0", f.FontFamily.Name, f.Size, f.Bold ? "1" : "0", f.Italic ? "1" : "0", f.Strikeout ? "1" : "0", f.Underline ? "1" : "0"));
                    // Persisted through UserSysConfig and cached in UserConfig, so the next
                    // SetFontConfig call applies the same style.
                    UserSysConfig.SetFontConfig(sb.ToString());
                    UserConfig.FontConfig = sb.ToString();
                }
            }
        }

        /// <summary>
        /// 表情
        /// </summary>
        private void btnToolFace_Click(object sender, RoutedEventArgs e)
        {
            // The handler is attached only when the window is created, which keeps one
            // ChooseEmotion call per pick.
            if (this.frmEmotion == null)
            {
                this.frmEmotion = new frmEmotion();
                this.frmEmotion.ChooseEmotionEvent += new Galrarix.B.frmEmotion.ChooseEmotion(this.ChooseEmotion);
            }
            frmChat owner = Window.GetWindow(this) as frmChat;
            double newtop = 0;
            double newleft = 0;
            // The picker is placed above the bottom area: window height minus toolbar, bottom
            // panel and input heights, minus the picker height. Example: owner height 600, panels
            // 30+40+100 and picker 200 give 230.
            newtop = panelcenter.ActualHeight + panelbottom.ActualHeight + txtMsgWrite.ActualHeight;
            newtop = owner.ActualHeight - newtop - frmEmotion.Height;
            // In a normal window the offsets are added to the owner's screen position, so with
            // owner.Top 100 the picker opens at 330. When maximized they are used as they are.
            if (owner.WindowState == WindowState.Normal)
            { 
                // With two or more children in chatBox, the picker is shifted right by the width
                // of chatItemBox; owner must be a frmChat, or the lookups above throw.
                if (owner.chatBox.Children.Count < 2)
                {
                    newleft = owner.Left;
                }
                else
                {
                    newleft = owner.Left + owner.chatItemBox.ActualWidth;
                }
                newtop = owner.Top + newtop;
            }
            else
            {
                if (owner.chatBox.Children.Count < 2)
                {
                    newleft = 0;
                }
                else
                {
                    newleft = owner.chatItemBox.ActualWidth;
                }
            }

            frmEmotion.Top = newtop;
            frmEmotion.Left = newleft;
            frmEmotion.Show();
        }

        /// <summary>
        /// 绑定选择的表情
        /// </summary>
        void ChooseEmotion(ucChatMainEmotion uce)
        {
            // Strips the extension from the key, so "smile.gif" becomes "smile"; a key without a
            // '.' makes LastIndexOf return -1 and Substring throw.
            string str = uce.Key.Substring(0, uce.Key.LastIndexOf('.'));
            RichTextBoxMethod.AppendGifIcon(this.txtMsgWrite, str);
            // Moves the caret past the inserted icon so typing continues after it.
            this.txtMsgWrite.CaretPosition = this.txtMsgWrite.Document.Blocks.LastBlock.ContentEnd;
            this.txtMsgWrite.ScrollToEnd();
            this.txtMsgWrite.Focus();
        }

        /// <summary>
        ///  颜色(直接调起系统颜色框选择)
        /// </summary>
        private void btnToolColor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (System.Windows.Forms.ColorDialog c = new System.Windows.Forms.ColorDialog())
                {
                    if (c.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Sets the foreground directly; SetFontConfig or a font change later
                        // replaces it with the style's color.
                        System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(c.Color.A, c.Color.R, c.Color.G, c.Color.B);
                        this.txtMsgWrite.Foreground = new SolidColorBrush(color);
                        string[] config = UserConfig.FontConfig.Split(',');
                        // Stores the color as decimal parts with a fixed alpha of 255: red 18,
                        // green 52, blue 86 gives "255_18_52_86". A null FontConfig throws here
                        // and is swallowed, so the color is applied but not saved.
                        config[1] = "255_" + c.Color.R.ToString() + "_" + c.Color.G.ToString() + "_" + c.Color.B.ToString();
                        UserSysConfig.SetFontConfig(config[0] + "," + config[1]);
                        UserConfig.FontConfig = config[0] + "," + config[1];
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 图片
        /// </summary>
        private void btnToolSendImg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.DefaultExt = ".png";
                openFileDialog1.Title = "插入本地图片";
                openFileDialog1.Filter = "图像文件(*.PNG;*.JPG;*.GIF)|*.PNG;*.JPG;*.GIF";
                openFileDialog1.Multiselect = true;

                if (openFileDialog1.ShowDialog() == true)
                {
                    for (int i = 0; i < openFileDialog1.FileNames.Length; i++)
                    {
                        // Each chosen file is copied under a new 32-character GUID name with a
                        // .jpg extension into the ReceiveFiles folder, and that copy is inserted
                        // at size 100.
                        string key = UserConfig.ReceiveFiles + Guid.NewGuid().ToString("N") + ".jpg";
                        File.Copy(openFileDialog1.FileNames[i], key);
                        RichTextBoxMethod.AppendImage(this.txtMsgWrite, key, 100);
                    }
                }
            }
            catch (Exception ex)
            {
                // On a failure, the files copied before it stay in the input box and later ones
                // are skipped.
                MessageBoxEx.Show(ex.Message, "发送图片", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 截屏
        /// </summary>
        private void btnToolCut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Left click hides the chat window before the capture opens; right click
                // (btnToolCut_MouseRightButtonDown) keeps it visible.
                ChatUtility.Owner(this).Hide();
                FrmCapture m_capture = new FrmCapture();
                m_capture.FormClosed += M_capture_FormClosed;
                m_capture.Show();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "截屏", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnToolCut_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                FrmCapture m_capture = new FrmCapture();
                m_capture.FormClosed += M_capture_FormClosed;
                m_capture.Show();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, "截屏", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 截图窗口关闭
        /// </summary>
        void M_capture_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            try
            {
                // The chat window is made visible again however the capture ends; only an OK
                // result pastes, reading the captured image from the clipboard.
                ChatUtility.Owner(this).Visibility = System.Windows.Visibility.Visible;
                if ((sender as FrmCapture).DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.Paste();

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Paste();

            }
            catch (Exception)
            {
            }
        }

        void Paste()
        {
            // A clipboard image takes priority over text; the image is saved to a file and
            // inserted at size 120.
            if (System.Windows.Clipboard.ContainsImage() == true)
            {
                // The clipboard image is used as an InteropBitmap; another bitmap type makes r
                // null and the next line throws.
                var r = System.Windows.Clipboard.GetImage() as InteropBitmap;
                int width = r.PixelWidth;
                int height = r.PixelHeight;
                // Rounds each row up to a multiple of 32 bits and converts to bytes: width 3 at 24
                // bits gives (72+31)&~31 = 96 bits, so 12 bytes.
                int stride = (width * r.Format.BitsPerPixel + 31 & ~31) >> 3;
                byte[] pixels = new byte[stride * height];
                r.CopyPixels(pixels, stride, 0);

                // The copied bytes are written row after row into a 32-bit ARGB bitmap of the same
                // size, whose rows are width×4 bytes.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Imaging.BitmapData data = bitmap.LockBits(
                           new System.Drawing.Rectangle(0, 0, width, height),
                           ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
                bitmap.UnlockBits(data);
                // Saved under a new GUID name in ReceiveFiles; the bitmap is disposed after
                // saving, and the file stays for sending.
                string file = UserConfig.ReceiveFiles + Guid.NewGuid().ToString("N") + ".jpg";

                bitmap.Save(file);
                bitmap.Dispose();
                RichTextBoxMethod.AppendImage(this.txtMsgWrite, file, 120);
                return;
            }

            string text = System.Windows.Clipboard.GetText();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Plain text is inserted at the start of the current selection, without replacing the
            // selected text.
            this.txtMsgWrite.Selection.Start.InsertTextInRun(text);
        }

        /// <summary>
        /// 震动
        /// </summary>
        private void btnToolFlash_Click(object sender, RoutedEventArgs e)
        {
            // Blocked when the user is offline and the partner is not a LAN peer in LanUserQueue;
            // a tooltip shows the offline message.
            if (UserConfig.IsOnLine == false && LanUserQueue.Get(UserID) == null)
            {
                tool = new ToolTip();
                tool.Content = UserConfig.offlinetip;
                tool.PlacementTarget = this.btnToolFlash;
                tool.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tool.IsOpen = true;
                tool.StaysOpen = false;
                return;
            }

            // Within 30 seconds of the last shake, only a warning tooltip is shown.
            if (!IsEnabledShakeBtn)
            {
                tool = new ToolTip();
                tool.Content = "抖动太频繁,请稍候再发!";
                tool.PlacementTarget = this.btnToolFlash;
                tool.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tool.IsOpen = true;
                tool.StaysOpen = false;
                return;
            }

            // The local window shakes at once, and the network send runs on a background task so
            // the UI does not wait.
            this.ShakeWindow();
            Task.Factory.StartNew(() =>
            {
                MsgSrv.SendMessage(MsgType.Shake, this.UserID);
            });
            // Starting the timer and clearing the flag together make the 30-second lockout start
            // at the click.
            shaketimer.Start();
            IsEnabledShakeBtn = false;
        }

        /// <summary>
        ///聊天记录
        /// </summary>
        private void btnToolChatHistory_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The toggle button shows or hides the record panel of the enclosing chat control
                // for this partner; errors are shown in a message box.
                ChatUtility.ChatControl(this).chatRecord.ShowMe(this.UserID);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnToolChatHistory_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ChatUtility.ChatControl(this).chatRecord.HideMe();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion 工具栏里的东西

        /// <summary>
        /// 发送
        /// </summary>
        private void btnSendMessage_Click(object sender, RoutedEventArgs e)
        {
            // Same offline check as the shake button, so no text is echoed or stored while both
            // the server and the LAN peer are unreachable.
            if (UserConfig.IsOnLine == false && LanUserQueue.Get(UserID) == null)
            {
                tool = new ToolTip();
                tool.Content = UserConfig.offlinetip;
                tool.PlacementTarget = this.btnSendMessage;
                tool.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tool.IsOpen = true;
                tool.StaysOpen = false;
                return;
            }
            // Only a document with no blocks counts as empty; an empty paragraph still passes and
            // is sent.
            if (txtMsgWrite.Document.Blocks.Count == 0)
            {
                txtMsgWrite.Focus();
                return;
            }
            List<ImageInfo> imageList = new List<ImageInfo>();
            // GetTextMessage fills imageList with the inserted images while building the text, and
            // the list is sent after the text.
            string text = RichTextBoxMethod.GetTextMessage(this.txtMsgWrite, imageList);

            // The message is echoed locally with the logged-in user as sender before sending, so
            // it appears even if the send fails.
            RichTextBoxMethod.AppendTextMessage(this.txtMsgRecord, text, UserConfig.LoginUserID, DateTime.Now, true, CompID, true);
            txtMsgWrite.Focus();
            // The input is cleared on the UI thread before the background tasks run; text and
            // imageList were captured first.
            txtMsgWrite.Document.Blocks.Clear();

            // Text goes first, then each image notice; a failed image is skipped and does not stop
            // the rest.
            Task.Factory.StartNew(() =>
            {
                //发送消息

                MsgSrv.SendText(text, this.UserID);

                //发送文件
                foreach (ImageInfo info in imageList)
                {
                    try
                    {
                        MsgSrv.SendSmallFileCompleteNotice(info.Path, info.Key, this.UserID, null);
                    }
                    catch (Exception)
                    { }
                }
            });

            // History is stored on a second task that is not ordered with the send task, always
            // with Sending status. When User.GetInfo returns null, the LAN IP address is used for
            // both the name and the number.
            Task.Factory.StartNew(() =>
            {
                if (this.UserID > 0 && UserConfig.LoginUserID > 0)
                {
                    try
                    {
                        UserObj obj = User.GetInfo(UserID);
                        ChatHistory.AddMsgRecord(new ChatHistoryObj
                        {
                            Content = text,
                            MessageDirect = MessageDirect.Go,
                            Status = (int)MessageState.Sending,
                            RecordTime = DateTime.Now,
                            FilePath = "",
                            TargetUserCompID = obj == null ? 0 : obj.CompID,
                            TargetUserCompName = obj == null ? "" : obj.CompanyName,
                            TargetUserId = this.UserID,
                            TargetUserName = obj == null ? Galrarix.Net.LanUserQueue.Get(UserID).Address.ToString() : obj.ViewName,
                            TargetUserMelvaria = obj == null ? Galrarix.Net.LanUserQueue.Get(UserID).Address.ToString() : obj.MelvariaNumber,
                        });

                    }
                    catch (Exception)
                    {

                    }
                }
            });
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through the owner window with this control's user and company IDs.
            ChatUtility.Owner(this).CloseChat(this.UserID, this.CompID);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                // Row 1 can grow to the control height minus 50, which leaves space for the fixed
                // rows below.
                this.gridMain.RowDefinitions[1].MaxHeight = e.NewSize.Height - 50;
            }
        }

        private void txtMsgRecord_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                // The input box gets the height left below the record: a 500 control with a 300
                // record gives 135.
                this.txtMsgWrite.Height = this.ActualHeight - e.NewSize.Height - 65;
            }
        }

        private void txtMsgWrite_KeyDown(object sender, KeyEventArgs e)
        {
            // 判断
            KeyboardDevice keyboard = e.KeyboardDevice;
            // Alt+S sends: both Alt keys and S are checked through their key states.
            bool hotKey = false;

            // 判断 Alt 键是否被按下
            if ((keyboard.GetKeyStates(Key.LeftAlt)
                & KeyStates.Down) > 0
                || (keyboard.GetKeyStates(Key.RightAlt)
                & KeyStates.Down) > 0)
            {
                hotKey = true;
            }

            // 自己定义对按键事件的处理, 如果自定义按键被按下, 就对其进行处理
            if (hotKey == true)
            {
                // 判断某个特定键是否 被按下，
                // 这里我们用 s 键
                if ((keyboard.GetKeyStates(Key.S)

                & KeyStates.Down) > 0)
                {
                    // The send handler ignores its arguments, so null is passed for both.
                    this.btnSendMessage_Click(null, null);
                }
            }
        }

        private void txtMsgRecord_SelectionChanged(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on Loaded and removed on Unloaded, so read records reach only controls
            // that are in the visual tree.
            CommonDeleteEvent.EventReadRecord += new CommonDeleteEvent.DeleReadRecord(ReadRecord);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonDeleteEvent.EventReadRecord -= new CommonDeleteEvent.DeleReadRecord(ReadRecord);
        }
       
    }
}
