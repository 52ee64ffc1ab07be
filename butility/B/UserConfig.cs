using System.Collections;
using System.Collections.Generic;

namespace Galrarix.B
{
    /// <summary>
    /// The signed-in session and the user's settings, read and written by the whole client.
    /// (Galrarix.B.DB.UserConfig is the settings table; this is the state in memory.)
    /// </summary>
    public static class UserConfig
    {
        #region 会话
        public static int LoginUserID { get; set; }
        public static int LoginCompanyID { get; set; }
        /// <summary>The signed-in account.</summary>
        public static string LoginMelvaria { get; set; }
        public static string PassWord { get; set; }
        /// <summary>The account's kind, as the server gives it (1 a company account, 2 a member of one).</summary>
        public static int UserType { get; set; }
        public static string UUID { get; set; }
        /// <summary>Signed in to the server (false: LAN only).</summary>
        public static bool IsOnLine { get; set; }
        /// <summary>0: offline for want of the network (re-login is tried); 1: taken offline.</summary>
        public static int OfflineType { get; set; }
        public static string offlinetip { get; set; }
        public static bool FrmPassIsShow { get; set; }
        /// <summary>The software must be registered before a model is made.</summary>
        public static bool NeedReg { get; set; } = true;
        /// <summary>The rights of the signed-in user, key to level.</summary>
        public static Hashtable UserAuth { get; set; }
        /// <summary>The server's data of each user signed in, by user id.</summary>
        public static Dictionary<int, JsonObj> LoggedData { get; } = new Dictionary<int, JsonObj>();

        public static void AddData(int userId, JsonObj data)
        {
            LoggedData[userId] = data;
        }
        #endregion

        #region 设置 (0 on, 1 off, as md_userconfig stores them)
        public static int TopMost { get; set; }
        public static int DeskDock { get; set; }
        public static int CloseType { get; set; }
        public static int Shake { get; set; }
        public static int Popup { get; set; }
        public static int CloseVoice { get; set; }
        public static int CloseBlink { get; set; }
        public static int ChartMerge { get; set; }
        public static string FontConfig { get; set; }

        private static string privatePath;

        /// <summary>
        /// The folder of the user's files; by default the user's folder in the data folder.
        /// </summary>
        public static string PrivatePath
        {
            get { return privatePath ?? AppUtility.GetDefaultPrivatePath() + LoginMelvaria; }
            set { privatePath = value; }
        }

        /// <summary>
        /// The folder received files and pictures go to, ending with a separator; made when missing.
        /// </summary>
        public static string ReceiveFiles
        {
            get
            {
                string path = AppUtility.Folder(PrivatePath, "ReceiveFiles");
                AppUtility.CreateDirectory(path);
                return path;
            }
        }

        public static void InitUserConfig(UserSysConfigObj config)
        {
            TopMost = config.TopMost;
            DeskDock = config.DesktopDock;
            CloseType = config.CloseType;
            Shake = config.Shake;
            Popup = config.Popup;
            CloseVoice = config.Voice;
            CloseBlink = config.Blink;
            ChartMerge = config.ChatMerge;
            FontConfig = config.FontConfig;
            // the data folder the user chose in the system settings (LoggedUser.SavePrivatePath)
            string path = LoggedUser.GetPrivatePath();
            if (path != "")
                PrivatePath = path;
        }
        #endregion
    }
}
