using System;
using System.Data;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Galrarix.B
{
    /// <summary>
    /// 程序设置 in memory: the proxies of md_systemconfig (config.db) as the client uses them. A status of 0 means on.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// 授权的产品号与软件名（SoftReg.ProdID、SoftName），与离线库导入程序同一授权
        /// </summary>
        public static string Soft = "MDB";
        public static string SoftName = "DemoSoft";

        /// <summary>
        /// 主窗口（MainWindow 加载时设）
        /// </summary>
        public static Window manWindow;

        [DllImport("user32.dll")]
        private static extern bool FlashWindow(IntPtr hWnd, bool bInvert);

        /// <summary>
        /// 闪烁窗口的任务栏按钮，提示有新消息
        /// </summary>
        public static void FlashWindow(Window window)
        {
            FlashWindow(new WindowInteropHelper(window).Handle, true);
        }

        public static int Socket5ProxyStatus { get; set; } = 1;
        public static string Socket5ProxyAddress { get; set; }
        public static int Socket5ProxyPort { get; set; }
        public static string Socket5ProxyUser { get; set; }
        public static string Socket5ProxyPass { get; set; }

        public static int HttpProxyStatus { get; set; } = 1;
        public static string HttpProxyAddress { get; set; }
        public static int HttpProxyPort { get; set; }
        public static string HttpProxyUser { get; set; }
        public static string HttpProxyPass { get; set; }

        /// <summary>
        /// The process's web proxy before the HTTP proxy was set, back in use when it is turned off.
        /// </summary>
        private static readonly IWebProxy systemProxy = WebRequest.DefaultWebProxy;

        /// <summary>
        /// Takes the settings row (SystemConfig.GetConfigInfo()); without one both proxies are off. The HTTP proxy,
        /// when on, becomes the process's default web proxy, which the HTTP API and the downloads use.
        /// </summary>
        public static void InitAppConfig(DataSet ds)
        {
            SystemConfigObj obj = ds == null || ds.Tables.Count == 0 ? null : DB.SystemConfig.ConvertToModel(ds.Tables[0]);
            if (obj == null)
            {
                Socket5ProxyStatus = 1;
                HttpProxyStatus = 1;
                return;
            }
            Socket5ProxyStatus = obj.StartProxy;
            Socket5ProxyAddress = obj.ProxyAddress;
            Socket5ProxyPort = obj.ProxyPort;
            Socket5ProxyUser = obj.ProxyUser;
            Socket5ProxyPass = obj.ProxyPass;
            HttpProxyStatus = obj.StartHttp;
            HttpProxyAddress = obj.HttpAddress;
            HttpProxyPort = obj.HttpPort;
            HttpProxyUser = obj.HttpUser;
            HttpProxyPass = obj.HttpPass;
            WebRequest.DefaultWebProxy = HttpProxyStatus != 0 ? systemProxy
                : new WebProxy(HttpProxyAddress, HttpProxyPort) { Credentials = new NetworkCredential(HttpProxyUser, HttpProxyPass) };
        }
    }
}
