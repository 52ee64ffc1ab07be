using System.Configuration;
using System.Net;

namespace Galrarix.Net
{
    /// <summary>
    /// 消息服务的配置。局域网广播地址、消息服务器的UDP端口和地址取自程序配置 appSettings：
    /// LanBroadcastAddress、MsgServerEndPoint（IP:端口）、MsgServerUrl；运行或测试时可指向本机。
    /// </summary>
    public static class MsgConfig
    {
        /// <summary>
        /// 当前用户Id（未登录为负数的游客Id）
        /// </summary>
        public static int MyID { get; set; }

        /// <summary>
        /// 本机在局域网内的IP端口（收到自己的广播时得到）
        /// </summary>
        public static IPEndPoint LocalIPEndPoint { get; set; }

        /// <summary>
        /// 消息服务器的UDP端口（广域网传文件时测试在线和穿透）
        /// </summary>
        public static IPEndPoint ServerIPEndPoint { get; set; } = ToIPEndPoint(Setting("MsgServerEndPoint", "127.0.0.1:7000"));

        /// <summary>
        /// 局域网广播地址
        /// </summary>
        public static string BroadcastAddress { get; set; } = Setting("LanBroadcastAddress", "255.255.255.255");

        /// <summary>
        /// 消息服务器（长连接）地址
        /// </summary>
        public static string ServerUrl { get; set; } = Setting("MsgServerUrl", "http://localhost/msg/");

        static string Setting(string key, string def)
        {
            return ConfigurationManager.AppSettings[key] ?? def;
        }

        static IPEndPoint ToIPEndPoint(string text)
        {
            int colon = text.LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(text.Substring(0, colon)), int.Parse(text.Substring(colon + 1)));
        }
    }
}
