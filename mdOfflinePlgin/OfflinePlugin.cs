using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using Galrarix.Plugin;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 插件“离线配件”（GUID 0109）：pgrun 运行 plugin\0109\app.dll（即本程序集）的 Run，打开离线库
    /// </summary>
    public class OfflinePlugin : IPlugin
    {
        public string Name
        {
            get { return "离线配件"; }
        }

        public string GUID
        {
            get { return "0109"; }
        }

        public string Version
        {
            get { return "1.0.0"; }
        }

        public string Description
        {
            get { return "离线配件"; }
        }

        /// <summary>
        /// The client shows its own icon for this built-in plug-in (Plugin.InitializeFixedPlugin).
        /// </summary>
        public Image Icon
        {
            get { return null; }
        }

        public void Load()
        {
        }

        public void Run()
        {
            AppConfigOperater.LoadConfig();
            StartLocalService();
            Application app = new Application();
            frmOfflineLibrary frm = new frmOfflineLibrary();
            // 窗体加载后（其 Loaded 已注册 tcp 通道）再读数据
            frm.Loaded += delegate { frm.LoadData(); };
            app.Run(frm);
        }

        public void UnLoad()
        {
        }

        /// <summary>
        /// 启动本地服务（frmOfflineLibrary 关闭时结束它），并等它开始监听
        /// </summary>
        private static void StartLocalService()
        {
            int port = int.Parse(AppConfigOperater.GetLocalPort());
            if (Process.GetProcessesByName("MdOfflineLocalService").Length == 0)
            {
                Process.Start(MdUtility.StartupPath + "MdOfflineLocalService.exe");
            }
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("localhost", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
