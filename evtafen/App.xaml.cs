using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Galrarix.Net;
using AppUser = Melvaria.AppUser;

namespace Galrarix.B
{
    /// <summary>
    /// 主程序 evtafen.exe 的启动：初始化本地数据库；登录（上次的帐号设了自动登录时以记住的密码登录，否则在
    /// frmLogin 中输入帐号密码，或以局域网游客进入）；填写会话 UserConfig 与 MsgConfig.MyID；占用以登录帐号
    /// 命名的互斥体（协议助手 004 以它判断该帐号已登录，再经管道 "MDUserDefinedProtocol"+帐号 把链接交给
    /// MainWindow）；注册目录树菜单；把 "redologin" 或 md:// 链接交给 MainWindow，显示主窗口。
    /// 主窗口关闭时由 MainWindow.doexit 结束进程（或隐藏到托盘），所以本程序只显式关闭。
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 名为 UserConfig.LoginMelvaria 的互斥体，进程结束时释放
        /// </summary>
        private static Mutex mutex;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StartArgs args = new StartArgs(e.Args);
            DB.InitializeDatabase.InitializeSystemConfig();
            AppConfig.InitAppConfig(SystemConfig.GetConfigInfo());

            // 上次登录的帐号（最新的在前）
            List<UserObj> users = LoggedUser.GetList();
            string username = users.Count > 0 ? LoggedUser.GetLoggedTextUserName(users[0]) : "";
            string password = "";
            UserObj user = null;
            // 设了自动登录、该帐号记住了密码（存于其 data.db）时直接登录；被强制下线后重启时不自动登录
            if (!args.IsReLogin && users.Count > 0 && SystemConfig.IsAutoLogin()
                && DB.InitializeDatabase.InitializeData(users[0].MelvariaNumber) && DB.UserConfig.IsRememberPass(out password))
            {
                try
                {
                    user = LoggedUser.DoLogin(username, password).Find(x => x.ID == users[0].ID);
                }
                catch (Exception)
                {
                }
            }
            bool isAutoLogin = user != null;
            if (user == null)
            {
                frmLogin login = new frmLogin(username);
                if (login.ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }
                user = login.LoginUser;
                username = login.UserName;
                password = login.PassWord;
                isAutoLogin = login.IsAutoLogin;
            }

            if (user != null)
            {
                SetLoginUser(user, username, password);
                SystemConfig.SaveAutoLogin(isAutoLogin);
                DB.UserConfig.SetRememberPass(isAutoLogin ? 0 : 1, isAutoLogin ? password : "");
            }
            else
            {
                SetLanUser();
            }
            MsgConfig.MyID = UserConfig.LoginUserID;

            TreeViewLeafEvent.RegisterEvent();
            MainWindow window = new MainWindow();
            window.fromtype = args.FromType;
            window.fromargs = args.FromArgs;
            this.MainWindow = window;
            window.Show();
        }

        /// <summary>
        /// 登录成功的帐号：会话、权限、登录记录（MainWindow 断网重连时以 LoginType 取回登录名）、
        /// 该帐号的 data.db 与设置、招标模块的当前用户、帐号互斥体
        /// </summary>
        private static void SetLoginUser(UserObj user, string username, string password)
        {
            JsonObj data = UserConfig.LoggedData[user.ID];
            UserConfig.LoginUserID = user.ID;
            UserConfig.LoginCompanyID = user.CompID;
            UserConfig.LoginMelvaria = user.MelvariaNumber;
            UserConfig.PassWord = password;
            UserConfig.UUID = user.UUID;
            UserConfig.UserType = data.Get("UserType").ToInt();
            UserConfig.IsOnLine = true;
            UserConfig.OfflineType = 0;
            User.IntializeUserAuth(user.UserAuth ?? "");

            user.LoginType = LoggedUser.GetLoggedType(username);
            LoggedUser.SaveLoginInfo(user);
            DB.InitializeDatabase.InitializeData(user.MelvariaNumber);
            UserConfig.InitUserConfig(UserSysConfig.GetConfigInfo());

            AppUser.Melvaria = user.MelvariaNumber;
            AppUser.CompanyMelvaria = data.Get("CompMelvaria");
            AppUser.CompanyName = user.CompanyName;
            AppUser.MelvariaName = user.RealName;
            AppUser.Phone = user.Phone;
            AppUser.EMail = user.Email;
            AppUser.IsAdmin = user.MelvariaNumber.StartsWith("admin@");
            AppUser.MelvariaType = UserConfig.UserType;

            mutex = new Mutex(true, user.MelvariaNumber);
        }

        /// <summary>
        /// 局域网游客：负数的游客 Id（如 MsgSrv 所取），不连服务器；本机的设置存于 data\0\data.db
        /// </summary>
        private static void SetLanUser()
        {
            UserConfig.LoginUserID = -Math.Abs(DateTime.Now.GetHashCode());
            UserConfig.IsOnLine = false;
            UserConfig.OfflineType = 1;
            DB.InitializeDatabase.InitializeData("0");
            UserConfig.InitUserConfig(UserSysConfig.GetConfigInfo());
        }
    }
}
