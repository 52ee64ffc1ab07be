/*
 * Shows one emotion picture from an absolute path and keeps the passed descriptor as Key. The
 * hover text comes from Emotion.xml under the application base folder, which is loaded again for
 * every control built. The first entry whose name attribute equals the descriptor supplies its tip
 * attribute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Galrarix.B
{
    /// <summary>
    /// ucChatMainEmotion.xaml 的交互逻辑
    /// </summary>
    public partial class ucChatMainEmotion : UserControl
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <param name="tooltip">悬浮内容</param>
        public ucChatMainEmotion(string path, string tooltip)
        {
            InitializeComponent();
            // The path must form an absolute URI; a relative path makes the Uri constructor throw.
            BitmapImage image = new BitmapImage(new Uri(path, UriKind.Absolute));
            this.EName = GetEmotionName(tooltip);
            this.Key = tooltip;
            this.img1.Source = image;
            this.ToolTip = EName;
        } 
        /// <summary>
        /// 表情的描述符 [ face/100/1s.gif ]
        /// </summary>
        public string Key { get; set; }

        public string EName { get; set; }

        private string GetEmotionName(string key)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the document does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Emotion\\Emotion.xml";
            doc.Load(path);
            XmlNodeList xlm = doc.ChildNodes;
            for (int i = 0; i < xlm.Count; i++)
            {
                if (xlm[i].Name == "FACEDEFINE")
                {
                    // Only the first child of the FACEDEFINE element is searched; its children are
                    // the entries compared by their name attribute.
                    XmlNodeList faces = xlm[i].ChildNodes[0].ChildNodes;
                    for (int j = 0; j < faces.Count; j++)
                    {
                        if (faces[j].Attributes["name"].Value == key)
                        {
                            return faces[j].Attributes["tip"].Value;
                        }
                    } 
                }
            }
            // With no matching entry the name is empty, so the control's tooltip is empty too.
            return "";
        }
    }
}
