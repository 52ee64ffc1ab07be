/*
 * Builds chat bubbles inside a WPF RichTextBox and reads typed input back out as a bracketed
 * message string. AppendMessage picks an appender from the record's MessageType. Most appenders
 * call GetContentControl, which adds a Paragraph holding a two-column Grid and returns that
 * bubble's content TextBlock to be filled. That Grid holds the avatar first and a Border second;
 * inside the Border is a StackPanel with a time line and then the content TextBlock. ReplaceImage
 * and CopyText both reach content by walking this same Grid, Border, StackPanel, second-child
 * path, so they depend on its exact order. Pictures that cannot be shown yet are placed in
 * InlineUIContainers named "M" plus the image key, so ReplaceImage can find them later and swap in
 * the picture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using Galrarix.Unitly;
using System.Text.RegularExpressions;

namespace Galrarix.B
{
    /// <summary>
    /// Stateless static helpers that create and change WPF elements, so callers must run them on
    /// the thread that owns the RichTextBox.
    /// </summary>
    class RichTextBoxMethod
    {

        //接收者原来的颜色是（205 215 225）
        private static readonly Brush SendBrush = new SolidColorBrush(Colors.Green);
        private static readonly Brush RecvBrush = new SolidColorBrush(Colors.Blue);
        /// <summary>
        /// Default maximum width for inline pictures; it is passed to ucMsgFDJ and is the default
        /// value of every maxWidth parameter below.
        /// </summary>
        private const int ImageWidth = 280;

        static object lockreplace = new object();
        /// <summary>
        /// Bubble backgrounds that GetContentControl picks by direction; all bubbles share these
        /// same two static brush instances.
        /// </summary>
        static SolidColorBrush brush_send = new SolidColorBrush(Color.FromRgb(120, 200, 250));
        static SolidColorBrush brush_recv = new SolidColorBrush(Color.FromRgb(205, 215, 225));
        /// <summary>
        /// Direction comes only from MessageDirect.Go. The user id for the avatar is the logged-in
        /// user when the message was sent, and TargetUserId otherwise. MessageType values other
        /// than the four handled here add nothing to the box. Any exception is swallowed. Because
        /// GetContentControl adds the paragraph before its content is filled, a failure can leave a
        /// partly filled bubble in the box.
        /// </summary>
        public static void AppendMessage(RichTextBox box, ChatHistoryObj obj,int compid,bool IsHistory)
        {
            try
            {
                Boolean send = obj.MessageDirect == MessageDirect.Go;
                if (!send)
                {
                    String s = obj.TargetUserName;
                }

                if (obj.MessageType == MessageType.Text)
                {
                    AppendTextMessage(box, obj.Content, send ? UserConfig.LoginUserID : obj.TargetUserId, obj.RecordTime, send,compid, IsHistory);
                }
                else if (obj.MessageType == MessageType.File)
                {
                    AppendFileMessage(box, obj.FilePath, send ? UserConfig.LoginUserID : obj.TargetUserId, obj.RecordTime, send, compid);
                }
                else if (obj.MessageType == MessageType.FileCancel)
                {
                    // The direction is passed as both IsSend and IsDriving. The notice therefore
                    // reads "您已取消…的发送" for an outgoing record and "对方已取消…的发送" for an incoming one.
                    AppendFileCancelMessage(box, obj.FilePath, obj.RecordTime, send, obj.MessageDirect == MessageDirect.Go);
                }
                else if (obj.MessageType == MessageType.SupportModel)
                {
                    AppendModelMessage(box, obj.Content, obj.RecordTime, send, send ? UserConfig.LoginUserID : obj.TargetUserId, compid);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 添加共享模型消息
        /// </summary>
        /// <param name="box"></param>
        /// <param name="content"></param>
        /// <param name="date"></param>
        /// <param name="isSend"></param>
        /// <param name="userid"></param>
        public static void AppendModelMessage(RichTextBox box, String content,DateTime date, bool isSend, int userid,int compid)
        {
            String yuanjiaID = String.Empty;
            String modelFullName = string.Empty;
            // Splits on runs of '[' and ']'. For example, "[cfg][123][House.rvt]" yields "",
            // "cfg", "123", "House.rvt" and "". Once the empty pieces are removed, the first token
            // is dropped, "123" becomes yuanjiaID and "House.rvt" becomes modelFullName; any
            // further tokens are ignored.
            var arrStr = new List<string>(Regex.Split(content, @"[\]\[]+"));
            //将【】剔除
            if (arrStr != null)
            {
                for (var i = 0; i < arrStr.Count; i++)
                {
                    if (String.IsNullOrEmpty(arrStr[i]))
                    {
                        arrStr.RemoveAt(i);
                        // Steps back after RemoveAt so that the element shifted into slot i is
                        // also checked.
                        i--;
                    }
                }
                if (arrStr.Count > 0)
                {
                    arrStr.RemoveAt(0);
                    if (arrStr.Count > 0)
                    {
                        yuanjiaID = arrStr[0];
                        arrStr.RemoveAt(0);

                        if (arrStr.Count > 0)
                        {
                            modelFullName = arrStr[0];
                            arrStr.RemoveAt(0);
                        }
                    }
                }
            }
            // A null style is passed, so the model bubble keeps the default paragraph formatting.
            TextBlock textBlock_content = RichTextBoxMethod.GetContentControl(box, userid, date, isSend, null, compid);

            if (string.IsNullOrEmpty(modelFullName))
            {
                // Without a name token, the card falls back to a 14-digit yyyyMMddHHmmss stamp of
                // the message time.
                modelFullName = date.ToString("yyyyMMddHHmmss");
            }
            ucMsgModel msgModel = new ucMsgModel(yuanjiaID, modelFullName);
            textBlock_content.Inlines.Add(msgModel);
            box.ScrollToEnd();
        }
        /// <summary>
        /// 添加文本消息。
        /// </summary>
        /// <param name="text">文本消息内容。</param>
        /// <param name="date">消息的时间。</param>
        /// <param name="IsSend">用于判断该文本消息是否是发送的。true代表是发送的，false代表不是。</param>
        public static void AppendTextMessage(RichTextBox box, string text, int userid, DateTime date, Boolean IsSend,int compid, bool IsHistory)
        {
            // TextMessage breaks the raw text into font settings and a sequence of content pieces.
            // The style built from those settings is applied to the bubble's Paragraph by
            // GetContentControl.
            TextMessage msg = new TextMessage(text);
            Style style = new Style(typeof(Paragraph));
            style.Setters.Add(new Setter(Paragraph.FontFamilyProperty, new FontFamily(AppUtility.GetMsgFontFamily(msg.FontFamily))));
            style.Setters.Add(new Setter(Paragraph.FontSizeProperty, (double)msg.FontSize));
            if (msg.FontWeight) { style.Setters.Add(new Setter(Paragraph.FontWeightProperty, FontWeights.Bold)); }
            if (msg.FontItalic)
            { 
                style.Setters.Add(new Setter(Paragraph.FontStyleProperty, FontStyles.Italic)); 
            }
            if (msg.FontUnderline) { style.Setters.Add(new Setter(Paragraph.TextDecorationsProperty, TextDecorations.Underline)); }
            // ColorConverter throws on a color string it cannot read. This happens before
            // GetContentControl runs, so no bubble is added and the exception reaches the caller,
            // which AppendMessage swallows.
            System.Windows.Media.Color my_color = (Color)ColorConverter.ConvertFromString(msg.Color);
            style.Setters.Add(new Setter(Paragraph.ForegroundProperty, new SolidColorBrush(my_color)));

            TextBlock textBlock_content = RichTextBoxMethod.GetContentControl(box, userid, date, IsSend, style, compid);
            // Text pieces become runs, FaceIcon pieces become animated icons from the Emotion
            // resource folder, and BR pieces become line breaks. Any other piece type is skipped.
            foreach (TextContent tc in msg.ContentCollection)
            {
                if (tc.Type == TextContentType.Text)
                {
                    textBlock_content.Inlines.Add(tc.Value);
                }
                else if (tc.Type == TextContentType.FaceIcon)
                {
                    GifImage image = new GifImage()
                    {
                        Source = "pack://application:,,,/chat;component/Emotion/" + tc.Value + ".gif",
                        Stretch = Stretch.None
                    };
                    textBlock_content.Inlines.Add(image);
                }
                else if (tc.Type == TextContentType.Image)
                {
                    //图片先显示白底，然后更新
                    string imgPath = UserConfig.ReceiveFiles + tc.Value + ".jpg";
                    // History is drawn once, so a missing picture gets the error image at once
                    // instead of a wait animation. The container is still named "M"+key, so
                    // ReplaceImage can fill it later.
                    if (IsHistory)
                    {
                        Grid g = GetImageElement(imgPath, ImageWidth);
                        if(g!=null)
                        {
                            // InlineCollection.Add(UIElement) wraps the Grid in a new, unnamed
                            // InlineUIContainer, so a picture shown here is never matched by
                            // ReplaceImage.
                            textBlock_content.Inlines.Add(g);
                        }
                        else
                        {
                            InlineUIContainer waitcontainer = new InlineUIContainer()
                            {
                                Name = "M" + tc.Value,
                                Child = GetErrorImageElement()
                            };
                            textBlock_content.Inlines.Add(waitcontainer);
                        }
                    }
                    else if (File.Exists(imgPath))
                    {
                        // A file that is still being written holds an exclusive lock, so it is
                        // shown as waiting until ReplaceImage is called for its key.
                        if (!FileIsUsed(imgPath))
                        {
                            Grid g = GetImageElement(imgPath, ImageWidth);
                            if (g != null)
                            {
                                textBlock_content.Inlines.Add(g);
                            }
                            else
                            {
                                InlineUIContainer waitcontainer = new InlineUIContainer()
                                {
                                    Name = "M" + tc.Value,
                                    Child = GetWaitImageElement()
                                };
                                textBlock_content.Inlines.Add(waitcontainer);
                            }
                        }
                        else
                        {
                            InlineUIContainer waitcontainer = new InlineUIContainer()
                            {
                                Name = "M" + tc.Value,
                                Child = GetWaitImageElement()
                            };
                            textBlock_content.Inlines.Add(waitcontainer);
                        }
                    }
                    else
                    {
                        // A live image whose file has not arrived yet shows the wait animation
                        // under the "M"+key name that ReplaceImage searches for.
                        InlineUIContainer waitcontainer = new InlineUIContainer()
                        {
                            Name = "M" + tc.Value,
                            Child = GetWaitImageElement()
                        };
                        textBlock_content.Inlines.Add(waitcontainer);
                    }
                }
                else if (tc.Type == TextContentType.BR)
                {
                    textBlock_content.Inlines.Add(new LineBreak());
                }
            }

            // Keeps the newest bubble visible; every append method ends this way.
            box.ScrollToEnd();
        }

        /// <summary>
        /// Returns true whenever an exclusive read-write open fails for any reason, including a
        /// missing file or denied access, not only when another process holds the file. The stream
        /// opened as a probe is closed in finally.
        /// </summary>
        public static bool FileIsUsed(string fileFullName)
        {
            bool result = false;
            FileStream fs = null;
            try
            {

                // FileShare.None makes the open fail if any other handle to the file is still
                // open.
                fs = File.Open(fileFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                result = false;
            }
            catch (Exception)
            {
                result = true;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return result;
        }

        /// <summary>
        /// Serializes the editor's content, starting with "[" + UserConfig.FontConfig + "]". Only
        /// Runs and InlineUIContainers placed directly in Paragraphs are read, and paragraphs are
        /// joined with no separator. Other inline kinds, such as line breaks or formatted spans,
        /// add nothing. For example, "hi" followed by the icon with key "01" gives
        /// "[&lt;FontConfig&gt;]hi[01]".
        /// </summary>
        public static string GetTextMessage(RichTextBox box, List<ImageInfo> images = null)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(string.Format("[{0}]", UserConfig.FontConfig));
            foreach (var b in box.Document.Blocks)
            {
                Paragraph item = b as Paragraph;
                if (item == null) continue;
                foreach (var p in item.Inlines)
                {
                    Run run = p as Run;
                    if (run != null)
                    {
                        builder.Append(run.Text);
                    }
                    else
                    {
                        var container = p as InlineUIContainer;
                        if (container != null)
                        {
                            var image = container.Child as GifImage;
                            if (image != null)
                            {
                                // The Tag is the icon key that AppendGifIcon stored, so each icon
                                // round-trips as "[key]".
                                builder.Append("[" + MdConvert.ToString(image.Tag, "") + "]");
                            }
                            else
                            {
                                var fdj = container.Child as ucMsgFDJ;
                                if (fdj != null)
                                {
                                    // A picture is written as "[file name without extension]" only
                                    // if its file still exists. When a list is supplied, its
                                    // ImageInfo is also added, so the caller can send the matching
                                    // files. Pictures whose file is gone are dropped silently.
                                    if (fdj.FileName != null && File.Exists(fdj.FileName))
                                    {
                                        var info = new ImageInfo(fdj.FileName);
                                        builder.Append("[" + info.Key + "]");
                                        if (images != null) images.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return builder.ToString();
        }

        #region  添加文件消息

        /// <summary>
        /// 添加文件消息。
        /// </summary>
        /// <param name="fileName">文件名（含路径）</param>
        /// <param name="date">开始传送文件的时间。</param>
        /// <param name="IsSend">用于判断该文件消息是否是发送的。true代表是发送的，false代表不是。</param>
        public static void AppendFileMessage(RichTextBox box,string fileName, int userid, DateTime date, Boolean IsSend, int compid)
        {
            // The node keeps the full path in Tag and shows a status bound through TransFileInfo.
            // An outgoing file reads "成功发送文件"; an incoming one reads "成功存至" followed by the saved
            // path.
            TextBlock textBlock_content = RichTextBoxMethod.GetContentControl(box, userid, date, IsSend, null, compid);
            ucMsgFileTransNode file = new ucMsgFileTransNode();
            file.Tag = fileName;
            file.DataContext = new TransFileInfo() { FilePath = fileName, Status = IsSend ? "成功发送文件" : "成功存至" + fileName };
            textBlock_content.Inlines.Add(new InlineUIContainer(file));
            box.ScrollToEnd();
        }
        #endregion

        #region  添加“取消文件传输”信息


        /// <summary>
        /// 添加 文件传输取消。
        /// </summary>
        /// <param name="fileName">文件名（含路径）</param>
        /// <param name="date">消息的时间。</param>
        /// <param name="IsSend">用于判断该文件消息是否是发送的。true代表是发送的，false代表不是。</param>
        /// <param name="IsDriving">引发取消的操作是否为自己主动的。</param>
        public static void AppendFileCancelMessage(RichTextBox box,string fileName, DateTime date, Boolean IsSend, Boolean IsDriving)
        {
            // A file-cancel notice is not a bubble: it has no avatar and no time column, and it is
            // a grey rounded box centred in a new paragraph.
            Paragraph p = new Paragraph();
            double nWidthWords = 0;

            // MaxWidth comes from ActualWidth, and is left unlimited while the box is not yet
            // wider than 80. The verb names
            // the canceller's own direction when IsDriving is true, and the opposite direction
            // otherwise.
            Border GrayShadowBorder = new Border()
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10, 3, 10, 3), ////  设置输入文本和周围白框上下左右的距离
                MaxWidth = box.ActualWidth > 80 ? box.ActualWidth - 80 : double.PositiveInfinity,  ////  设置文本最大宽度，超出则自动换行
                Background = new SolidColorBrush(Color.FromArgb(32, 0, 0, 0)),
                Child = new TextBlock()
                {
                    Text = MdConvert.ToDateTimeString(date, "HH:mm:ss", true) + (IsDriving ? "您已" : "对方已") + "取消文件“" + Path.GetFileName(fileName) + "”的" + (IsDriving ? (IsSend ? "发送" : "接收") : (IsSend ? "接收" : "发送")) + "！"
                }
            };

            p.Inlines.Add(GrayShadowBorder);

            ////  获取文本宽度
            nWidthWords = AppUtility.MeasureTextWidth((GrayShadowBorder.Child as TextBlock).Text,
                                                      (GrayShadowBorder.Child as TextBlock).FontSize,
                                                      (GrayShadowBorder.Child as TextBlock).FontFamily.Source) + 50; // 50是文本内空白的总和

            // Centering splits the space left beside the measured text equally between the two
            // sides. For example, a 500-wide box and text measuring 250 give a width of 300, so
            // each side margin is 100.
            double nWidthLeftRight = box.ActualWidth - nWidthWords;
            GrayShadowBorder.Margin = new Thickness(nWidthLeftRight / 2, 3, nWidthLeftRight / 2, 3); ////  设置输入的气泡文本框所在面板离左右边框的距离

            box.Document.Blocks.Add(p);
            box.ScrollToEnd();
        }

        #endregion

        #region 插入图片

        /// <summary>
        /// 将一个图片插入到光标处
        /// </summary>
        /// <param name="box"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Boolean AppendImage(RichTextBox box, string fileName, double maxWidth = ImageWidth)
        {
            // Returns false and inserts nothing when the path is empty or the file does not exist.
            Grid imageElement = GetImageElement(fileName, maxWidth);
            if (imageElement == null)
            {
                return false;
            }
            // The InlineUIContainer constructor that takes a TextPointer inserts itself at the
            // caret, so the new object needs no further reference.
            new InlineUIContainer(imageElement, box.Selection.Start);
            return true;
        }
        /// <summary>
        /// 添加图片到图片容器中
        /// </summary>
        /// <param name="container"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Boolean AppendImage(InlineUIContainer container, string fileName, double maxWidth = ImageWidth)
        {
            // Used by ReplaceImage to put the loaded picture into an existing placeholder
            // container. If the file is missing, the placeholder is left as it was.
            Grid imageElement = GetImageElement(fileName, maxWidth);
            if (imageElement == null)
            {
                return false;
            }
            container.Child = imageElement;
            return true;
        }
        #endregion

        #region 插入表情表情

        /// <summary>
        /// 将一个Gif表情图片插入到光标处
        /// </summary>
        /// <param name="box"></param>
        /// <param name="iconKey"></param>
        /// <returns></returns>
        public static Boolean AppendGifIcon(RichTextBox box, string iconKey)
        {
            // Tag holds the key so that GetTextMessage can turn the icon back into "[key]". The
            // method always returns true.
            InlineUIContainer container = new InlineUIContainer(new GifImage()
            {
                Source = "pack://application:,,,/chat;component/Emotion/" + iconKey + ".gif",
                Stretch = Stretch.None,
                Tag = iconKey
            }, box.Selection.Start);
            return true;
        }

        #endregion
        /// <summary>
        /// 替换图片
        /// </summary>
        /// <param name="box"></param>
        /// <param name="key"></param>
        public static void ReplaceImage(RichTextBox box, string key, bool IsNet)
        {

            // Finds every placeholder named "M"+key and replaces its content. Paragraphs whose
            // first inline is not a container holding a Grid, such as cancel notices, are skipped.
            // Inside a bubble, the content TextBlock is reached as child 1 of the Border's
            // StackPanel, matching the order set in GetContentControl.
            foreach (Block block in box.Document.Blocks)
            {
                Paragraph p = block as Paragraph;
                if (p == null) continue;
                foreach (var b in p.Inlines)
                {
                    InlineUIContainer container = b as InlineUIContainer;
                    if (container == null) continue;

                    Grid linegrid = container.Child as Grid;
                    if (linegrid == null) continue;
                    StackPanel panel = (linegrid.Children[1] as System.Windows.Controls.Border).Child as StackPanel;
                    if (panel == null) continue;
                    TextBlock block2 = panel.Children[1] as TextBlock;
                    if (block2 == null) continue;
                    foreach (var inline in block2.Inlines.ToList())
                    {
                        container = inline as InlineUIContainer;
                        if (container == null) continue;
                        if (container.Name == "M" + key)
                        {
                            // In the local case the received .jpg is loaded if it exists, and
                            // otherwise the error image is shown. In the network case a ucMsgFDJ
                            // is built with its extra true flag, and the file's existence is not
                            // checked first.
                            if (IsNet == false)
                            {
                                if (File.Exists(UserConfig.ReceiveFiles + key + ".jpg"))
                                {
                                    AppendImage(container, UserConfig.ReceiveFiles + key + ".jpg", ImageWidth);
                                }
                                else
                                {
                                    container.Child = GetErrorImageElement();
                                }
                            }
                            else
                            {
                                container.Child = new ucMsgFDJ(UserConfig.ReceiveFiles + key + ".jpg", ImageWidth, true);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 获取消息内容区域。
        /// </summary>
        /// <returns>返回消息内容区域（TextBlock）。</returns>
        private static TextBlock GetContentControl(RichTextBox box, int userid, DateTime date, Boolean IsSend, Style textStyle, int compid)
        {
            // 消息气泡的块。
            Paragraph p = new Paragraph() { Style = textStyle };
            // The paragraph is added to the document before its bubble is built, so it is already
            // in the box even if a later step throws.
            box.Document.Blocks.Add(p);

            // 设定气泡的宽度
            Grid linegrid = new Grid();
            linegrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(30, GridUnitType.Pixel)
            });
            linegrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            // 消息气泡。
            p.Inlines.Add(linegrid);

            // The avatar goes into column 0, which is 30 px wide; the bubble Border is added
            // second into the star-sized column 1. ReplaceImage and CopyText rely on the Border
            // being child index 1.
            ImageButton userLogo = new ImageButton()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IconHeight = 30,
                IconWidth = 30,
                CornerRadius = new CornerRadius(3),
                ViewStyle = ViewStyle.Vista,
                Margin = new Thickness(0, 5, 0, 5),
                IconUrl = new BitmapImage(new Uri(ImageUtility.GetUserLogoPath(userid,compid, false)))
            };
            linegrid.Children.Add(userLogo);
            Grid.SetColumn(userLogo, 0);

            // Each bubble gets its own menu. Its PlacementTarget is this Grid, which is how
            // CopyText finds the bubble's text.
            linegrid.ContextMenu = GetCopyContextMenu();

            linegrid.ContextMenu.FlowDirection = System.Windows.FlowDirection.LeftToRight;//默认是右向左
            Border Border = new Border()
            {
                VerticalAlignment = VerticalAlignment.Top,//垂直置顶
                CornerRadius = new CornerRadius(10),
                Margin = new Thickness(5, 5, 0, 5)
            };

            // A sent bubble mirrors the whole paragraph right-to-left, so the avatar sits on the
            // right and the bubble to its left. The panel, the avatar and the menu are then set
            // back to left-to-right so their own contents read normally.
            if (IsSend)
            {
                Border.Background = brush_send;
                p.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
                Border.Background = brush_recv;

            StackPanel panel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Margin = new Thickness(13, 0, 13, 5),
                SnapsToDevicePixels = true,
                FlowDirection = System.Windows.FlowDirection.LeftToRight
            };
            Border.Child = panel;
            linegrid.Children.Add(Border);
            Grid.SetColumn(Border, 1);

            TextBlock time = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 12,
                FontFamily = new System.Windows.Media.FontFamily("微软雅黑"),
                Margin = new Thickness(0, 0, 0, 3),
                Text = MdConvert.ToDateTimeString(date, "HH:mm:ss", true)
            };
            if (IsSend)
            {
                time.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else
            {
                time.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }


            //消息气泡的内容区，即显示发送或接收的消息的区域。
            TextBlock TextContent = new TextBlock()
            {
                TextWrapping = System.Windows.TextWrapping.Wrap
            };

            userLogo.FlowDirection = System.Windows.FlowDirection.LeftToRight;//头像从左到右
            // The time line must stay child 0 and the content TextBlock child 1, because
            // ReplaceImage and CopyText both read Children[1].
            panel.Children.Add(time);
            panel.Children.Add(TextContent);

            return TextContent;
        }
        #region 右键复制弹出菜单
        /// <summary>获取气泡的右键菜单（复制文字）</summary>
        /// <returns>ContextMenu对象</returns>
        private static ContextMenu GetCopyContextMenu()
        {
            ContextMenu BalloonMenu = new ContextMenu();
            MenuItem copy = new MenuItem() { Header = "复制文本" };
            copy.Click += new RoutedEventHandler(CopyText);
            BalloonMenu.Items.Add(copy);
            return BalloonMenu;
        }

        private static void CopyText(object sender, RoutedEventArgs e)
        {
            try
            {
                //获取右键菜单所在气泡中显示消息内容的区域
                MenuItem menu = sender as MenuItem;
                // Follows the clicked item up to its ContextMenu, then to the menu's
                // PlacementTarget Grid, and back down the bubble layout to the content TextBlock.
                TextBlock TextBlock = ((((menu.Parent as ContextMenu).PlacementTarget as Grid).Children[1] as Border).Child as StackPanel).Children[1] as TextBlock;

                //将消息内容区域的所有文本内容连接后再复制。
                int lenght = TextBlock.Inlines.Count;
                StringBuilder builder = new StringBuilder();
                foreach (Inline item in TextBlock.Inlines)
                {
                    // Reads the text of each run in the bubble. Icons, pictures and line breaks
                    // have no text run at their start, so they add nothing to the copied text. Any
                    // failure, including a bubble with a different layout, is swallowed and
                    // nothing is copied.
                    string text = item.ContentStart.GetTextInRun(LogicalDirection.Forward);
                    builder.Append(text);
                }
                Clipboard.SetText(builder.ToString());
            }
            catch (Exception)
            {

            }
        }

        #endregion
        private static GifImage GetWaitImageElement()
        {
            // A 60×60 animated placeholder shown while a live picture is not ready yet.
            GifImage image = new GifImage()
            {
                Width = 60,
                Height = 60,
                SnapsToDevicePixels = true,
                Stretch = Stretch.Uniform,
                Source = "pack://application:,,,/chat;component/images/wait.gif"
            };
            return image;
        }

        private static Image GetErrorImageElement()
        {
            // A fixed 64×48 image shown in place of a picture that cannot be loaded.
            Image image = new Image()
            {
                Source = ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/chat;component/images/errorimg.png"),
                Width = 64,
                Height = 48
            };
            return image;
        }
        private static Grid GetImageElement(string fileName, double maxWidth = ImageWidth)
        {
            // Returns null when the path is empty or the file is missing; callers treat null as
            // "show a placeholder" or "report failure".
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            ucMsgFDJ fdj = new ucMsgFDJ(fileName, maxWidth);
            return fdj;
            
        }

        /// <summary>
        /// Shortens a name whose MdUtility.GetLength measure exceeds the limit by adding characters
        /// one at a time while the measure stays within it, then appending "..." and the extension.
        /// </summary>
        public static string TransFileName(string fileName, int defaultlength = 15)
        {
            int len = defaultlength;

            if (MdUtility.GetLength(fileName) > len)
            {
                String sb = null;
                StringBuilder temp = new StringBuilder();
                // The loop reads at most len characters, and sb keeps the last prefix still within
                // the limit. If the first character alone exceeds it, sb stays null and the result
                // is just "..." plus the extension. If GetLength counts one per character,
                // "abcdefghijklmnopqrst.txt" becomes "abcdefghijklmno....txt".
                for (int n = 0; n < len; n++)
                {
                    temp.Append(fileName[n]);
                    if (MdUtility.GetLength(temp.ToString()) > len)
                    {
                        break;
                    }
                    else
                    {
                        sb = temp.ToString();
                    }
                }
                FileInfo file = new FileInfo(fileName);
                return sb  + "..." + file.Extension;
            }
            else
            {
                return fileName;
            }
        }
    }
}
