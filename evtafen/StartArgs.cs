namespace Galrarix.B
{
    /// <summary>
    /// evtafen.exe 的启动参数：MainWindow 被强制下线后以 "redologin" 重启本程序；协议助手（004）以
    /// "md://message/?action=类型&amp;参数" 启动本程序。链接的拆分与 MainWindow 从管道读到的链接相同：
    /// "md://message/?action=talk&amp;melvaria=1001" 得 fromtype "talk"、fromargs "melvaria=1001"。
    /// </summary>
    public class StartArgs
    {
        public const string ReLogin = "redologin";

        private const string Head = "md://message/?action=";

        /// <summary>
        /// 被强制下线后重启：不自动登录
        /// </summary>
        public bool IsReLogin;

        public string FromType = "";

        public string FromArgs = "";

        public StartArgs(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg == ReLogin)
                {
                    IsReLogin = true;
                }
                else if (arg.StartsWith(Head) && arg.IndexOf('&') > Head.Length)
                {
                    // MainWindow.ShowMsg 取 fromargs 第一项 "名=值" 的值
                    string rest = arg.Substring(Head.Length);
                    if (rest.Substring(rest.IndexOf('&') + 1).Split('&')[0].IndexOf('=') > -1)
                    {
                        FromType = rest.Substring(0, rest.IndexOf('&'));
                        FromArgs = rest.Substring(rest.IndexOf('&') + 1);
                    }
                }
            }
        }
    }
}
