using System;

namespace Galrarix.B
{
    /// <summary>
    /// 系统配置
    /// </summary>
    [Serializable]
    public class SystemConfigObj
    {
        /// <summary>
        /// The switches below are ints used as flags; AutoRun notes 1 as enabled.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        public int AutoLogin { get; set; }

        /// <summary>
        /// 开机自动运行(1自动运行)
        /// </summary>
        public int AutoRun { get; set; }

        /// <summary>
        /// 代理服务器地址
        /// </summary>
        public string ProxyAddress { get; set; }

        /// <summary>
        /// 代理服务器端口
        /// </summary>
        public int ProxyPort { get; set; }

        /// <summary>
        /// 代理用户名
        /// </summary>
        public string ProxyUser { get; set; }

        /// <summary>
        /// 代理密码
        /// </summary>
        public string ProxyPass { get; set; }

        /// <summary>
        /// web服务器代理地址
        /// </summary>
        public string HttpAddress { get; set; }

        /// <summary>
        /// web服务器端口
        /// </summary>
        public int HttpPort { get; set; }

        /// <summary>
        /// web服务器用户名
        /// </summary>
        public string HttpUser { get; set; }

        /// <summary>
        /// web服务器密码
        /// </summary>
        public string HttpPass { get; set; }

        /// <summary>
        /// 代理开启
        /// </summary>
        public int StartProxy { get; set; }

        /// <summary>
        /// web开启
        /// </summary>
        public int StartHttp { get; set; }
    }
}
