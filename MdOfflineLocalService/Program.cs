using System.Configuration;
using System.Threading;
using Galrarix.B.DAL;
using Galrarix.Data;

namespace Galrarix.B.RemotingModel
{
    /// <summary>
    /// 离线库本地服务：offline.db 上的 RemotingService
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start(int.Parse(ConfigurationManager.AppSettings["RemotingPort"] ?? "9090"), ConfigurationManager.AppSettings["RemotingBindTo"] ?? "127.0.0.1");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Creates the offline folder and offline.db when absent, registers it under "default" (the key the offline DALs read) and opens the channel.
        /// </summary>
        public static void Start(int port, string bindTo)
        {
            AppUtility.CreateDirectory(AppUtility.GetStartupPath(true));
            RemotingService service = new RemotingService();
            service.CreateDB();
            ConnectionManager.Add("default", DataConn.GetSingle("offline.db"));
            service.InitialChannel(port, bindTo);
        }
    }
}
