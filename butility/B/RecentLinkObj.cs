/*
 * Models a recent contact as a leaf for the shared list display. The base ID, caption and time
 * come from the friend's user ID, the friend's name and Time. The icon is either a bundled default
 * image or a per-user logo, chosen by a flag set at construction. SubViewName turns the last
 * message into a one-line preview according to MsgType.
 */
using System;
using System.Text.RegularExpressions;
using Galrarix;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 最近联系人
    /// </summary>
    public class RecentLinkObj : Galrarix.BaseLeaf
    {
        /// <summary>
        /// 默认不初始化
        /// </summary>
        /// <param name="isdefault">初始化logo为默认还是用户自定义</param>
        public RecentLinkObj(bool isdefault=false)
        { 
            // Passing true makes IconPath return the packaged default image and skip the per-user
            // logo lookup.
            this.IsIntilizeDefaultLogo = isdefault;
        }

        public bool IsIntilizeDefaultLogo { set; get; }

        public int FriendUserID { set; get; }
        public string FriendMelvaria { set; get; }
        public string FriendName { set; get; }
        public DateTime Time { set; get; }
        /// <summary>
        /// 0是Text，1是Shake，2是接收文件，3是文件取消，4是建模需求
        /// </summary>
        public string MsgType { set; get; }
        public string FilePath { set; get; }
        public string Content { set; get; }
        public int CompID { set; get; }
        public override int ID
        {
            get
            {
                return this.FriendUserID;
            }
        }

        public override string IconPath
        {
            get
            {
                if (IsIntilizeDefaultLogo)
                { 
                    return "pack://application:,,,/butility;component/images/userDefaultLogo.jpg";
                }
                else
                { 
                    return ImageUtility.GetUserLogoPath(this.FriendUserID, 0,false,"");
                }
            }
        }

        public override string ViewName
        {
            get
            {
                return FriendName;
            }
        }

        public override string LinkTime
        {
            get
            {
                // Shows only hour and minute in 24-hour form, for example 14:05 for a message at
                // 2:05 pm.
                return Galrarix.MdConvert.ToDateTimeString(this.Time, "HH:mm", true);
            }
        }

        public override string SubViewName
        {
            get
            {
                // A null or unrecognised MsgType falls to the default branch and gives an empty
                // preview.
                switch (MsgType)
                {
                    case "0":
                        // Drops everything up to and including the first ']' (IndexOf gives -1
                        // when there is none, so the whole text is kept). It turns line breaks
                        // into spaces and replaces bracketed 32-character letter/digit tokens or
                        // 3-digit tokens with the image placeholder. For example, "[a]hi\r\n[123]"
                        // becomes "hi [图片]".
                        return Regex.Replace(
                            Content.Substring(Content.IndexOf("]") + 1).Replace("\r\n", " ").Replace("\r", " "),
                            @"(\[[a-z0-9A-Z]{32}\])|(\[[0-9]{3}\])",
                            "[图片]");
                    case "1":
                        return "[抖动]";
                    case "2":
                        return "文件：" + this.FilePath;
                    case "3":
                        return "文件取消:" + this.FilePath;
                    case "4":
                        return "建模需求";
                    default:
                        return "";
                }
            }
        }
    }
}
