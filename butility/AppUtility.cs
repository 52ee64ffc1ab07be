using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Galrarix.B;

namespace Galrarix
{
    /// <summary>
    /// Paths of the program's folders, the server base addresses (from the program's settings) and small services.
    /// </summary>
    public static class AppUtility
    {
        #region 服务器
        public static string PicHttpServer()
        {
            return InterfaceUrl.Setting("PicHttpServer", "http://localhost/pic/");
        }

        public static string DownHttpServer()
        {
            return InterfaceUrl.Setting("DownHttpServer", "http://localhost/down/");
        }

        public static string MdHttpServer()
        {
            return InterfaceUrl.Setting("MdHttpServer", "http://localhost/");
        }

        public static string IMHttpServer()
        {
            return InterfaceUrl.Setting("IMHttpServer", "http://localhost/im/");
        }
        #endregion

        #region 路径
        /// <summary>
        /// The client's data folder (isOffline: the offline library's, which holds offline.db), ending with a
        /// separator. A plug-in's programs run in plugin\&lt;GUID&gt;\ below the client and share its data.
        /// </summary>
        public static string GetStartupPath(bool isOffline)
        {
            string path = MdUtility.StartupPath;
            int plugin = path.ToLower().LastIndexOf(Path.DirectorySeparatorChar + "plugin" + Path.DirectorySeparatorChar);
            return Folder(plugin < 0 ? path : path.Substring(0, plugin + 1), "data", isOffline ? "offline" : "");
        }

        /// <summary>
        /// The folder that holds each user's own folder, ending with a separator.
        /// </summary>
        public static string GetDefaultPrivatePath()
        {
            return GetStartupPath(false);
        }

        public static string GetOfflinePkgFolder(bool isOffline)
        {
            return Folder(GetStartupPath(isOffline), "pkg");
        }

        public static string GetOfflineCompFolder(bool isOffline)
        {
            return Folder(GetStartupPath(isOffline), "comp");
        }

        /// <summary>
        /// The folder of one product's files: pkg/&lt;id[0,2]&gt;/&lt;id[2,4]&gt;/&lt;id&gt;/.
        /// </summary>
        public static string GetOfflinePkgFolder(string prodId, bool isOffline)
        {
            return Folder(GetOfflinePkgFolder(isOffline), prodId.Substring(0, 2), prodId.Substring(2, 4), prodId);
        }

        /// <summary>
        /// The product's model package: mx/&lt;name&gt;.md in the product's folder.
        /// </summary>
        public static string GetModelDBPath(string prodId, string prodName, bool isOffline)
        {
            return Path.Combine(GetOfflinePkgFolder(prodId, isOffline), "mx", prodName + ".md");
        }

        /// <summary>
        /// The folder of the joined parts, ending with this system's separator.
        /// </summary>
        internal static string Folder(params string[] parts)
        {
            return Path.Combine(parts).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The bytes of all the files in a folder and its subfolders.
        /// </summary>
        public static long FileSize(string dir)
        {
            return new DirectoryInfo(dir).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }
        #endregion

        #region 网络
        public static string UrlEncoder(string text)
        {
            return Uri.EscapeDataString(text);
        }

        public static string UrlDecoder(string text)
        {
            return Uri.UnescapeDataString(text);
        }

        /// <summary>
        /// Opens an address in the default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// Opens an address of the web site signed in as the current user.
        /// </summary>
        public static void JumpAutoLoginUrl(string url)
        {
            if (string.IsNullOrEmpty(UserConfig.UUID))
                OpenUrl(url);
            else
                OpenUrl(InterfaceUrl.GetApiUrl("AutoLogin", "uuid=" + UrlEncoder(UserConfig.UUID) + "&url=" + UrlEncoder(url)));
        }

        /// <summary>
        /// The image at an address, or null when it can't be had.
        /// </summary>
        public static Image GetImageByUrl(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                    return Image.FromStream(new MemoryStream(client.DownloadData(url)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This machine's IPv4 address.
        /// </summary>
        public static string GetPCIP()
        {
            IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return ip == null ? "127.0.0.1" : ip.ToString();
        }
        #endregion

        #region 界面
        /// <summary>
        /// Shakes a window for a moment.
        /// </summary>
        public static void ShakeWindow(Window window)
        {
            if (window == null)
                return;
            window.Activate();
            double left = window.Left;
            int n = 0;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
            timer.Tick += (s, e) =>
            {
                window.Left = left + (n % 2 == 0 ? 6 : -6);
                if (++n >= 12)
                {
                    window.Left = left;
                    timer.Stop();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// The font family a message is shown in: its own, or the default.
        /// </summary>
        public static string GetMsgFontFamily(string fontFamily)
        {
            return string.IsNullOrEmpty(fontFamily) ? "Microsoft YaHei" : fontFamily;
        }

        public static double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            FormattedText formatted = new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(GetMsgFontFamily(fontFamily)), fontSize, System.Windows.Media.Brushes.Black);
            return formatted.WidthIncludingTrailingWhitespace;
        }
        #endregion
    }
}
