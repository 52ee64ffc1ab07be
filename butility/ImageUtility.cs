using System.IO;

namespace Galrarix
{
    /// <summary>
    /// Where logos and pictures are kept on this machine.
    /// </summary>
    public static class ImageUtility
    {
        private const string UserDefaultLogo = "pack://application:,,,/butility;component/images/userDefaultLogo.jpg";
        private const string CompDefaultLogo = "pack://application:,,,/butility;component/images/compDefaultLogo.jpg";

        /// <summary>
        /// The user's logo in the logo folder, or the default logo when there is none (or isDefault).
        /// </summary>
        public static string GetUserLogoPath(int userId, int compId = 0, bool isDefault = false, string ext = "")
        {
            string path = Path.Combine(MdUtility.StartupPath, "logo", "user", compId + "_" + userId + (string.IsNullOrEmpty(ext) ? ".jpg" : ext));
            return isDefault || !File.Exists(path) ? UserDefaultLogo : path;
        }

        public static string GetCompLogoPath(int compId, bool isDefault = false)
        {
            string path = Path.Combine(MdUtility.StartupPath, "logo", "comp", compId + ".jpg");
            return isDefault || !File.Exists(path) ? CompDefaultLogo : path;
        }

        public static string GetExeIconPath()
        {
            return MdUtility.StartupPath + "logo.ico";
        }

        #region 离线库
        public static string GetOfflineCompLogoPath(int compId, bool isOffline)
        {
            return Path.Combine(AppUtility.GetOfflineCompFolder(isOffline), compId.ToString(), "logo.jpg");
        }

        public static string GetOfflinePkgLogoPath(string prodId, bool isOffline)
        {
            return AppUtility.GetOfflinePkgFolder(prodId, isOffline) + "logo.jpg";
        }

        public static string GetOfflinePkgImagePath(string prodId, int picId, bool isOffline)
        {
            return Path.Combine(AppUtility.GetOfflinePkgFolder(prodId, isOffline), "pic", picId + ".jpg");
        }

        public static string GetOfflinePkgWXImagePath(string prodId, bool isOffline)
        {
            return AppUtility.GetOfflinePkgFolder(prodId, isOffline) + "wx.jpg";
        }

        public static string GetOfflinePkgSWImagePath(string prodId, int picId, bool isOffline)
        {
            return Path.Combine(AppUtility.GetOfflinePkgFolder(prodId, isOffline), "sw", picId + ".jpg");
        }
        #endregion
    }
}
