using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Galrarix.B;
using Galrarix.Data;
using Galrarix.Data.SQLite;
using Xunit;

namespace Galrarix.Tests
{
    using InitializeDatabase = Galrarix.B.DB.InitializeDatabase;
    using Plugin = Galrarix.B.Plugin;

    /// <summary>
    /// One start of the client: an AppDomain whose base folder is the test's temp folder, so config.db (beside
    /// the program) and data\&lt;user&gt;\data.db are made there. A job is a lambda that captures nothing.
    /// </summary>
    public class Client : MarshalByRefObject
    {
        public Client(string bin)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(bin, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }

        public object Run(Func<string, object> job, string arg)
        {
            try
            {
                return job(arg);
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
            }
        }
    }

    public class CoreTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galrarix-core-" + Guid.NewGuid().ToString("N"));
        private readonly List<AppDomain> starts = new List<AppDomain>();
        private readonly ConcurrentDictionary<string, int> hits = new ConcurrentDictionary<string, int>();
        private HttpListener listener;

        public CoreTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            foreach (AppDomain domain in starts)
                AppDomain.Unload(domain);
            if (listener != null)
                listener.Close();
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        private object Start(Func<string, object> job, string arg = null)
        {
            AppDomain domain = AppDomain.CreateDomain("client" + starts.Count, null, new AppDomainSetup { ApplicationBase = folder });
            starts.Add(domain);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Client client = (Client)domain.CreateInstanceFromAndUnwrap(Path.Combine(bin, "Galrarix.Tests.dll"), typeof(Client).FullName,
                false, 0, null, new object[] { bin }, null, null);
            return client.Run(job, arg);
        }

        /// <summary>
        /// Serves the HTTP API on 127.0.0.1 with answer(endpoint, request body); gives the base address (InterfaceUrl.IUrl).
        /// </summary>
        private string Serve(Func<string, string, string> answer)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    string api = context.Request.Url.Segments.Last();
                    hits.AddOrUpdate(api, 1, (k, n) => n + 1);
                    byte[] json = Encoding.UTF8.GetBytes(answer(api, new StreamReader(context.Request.InputStream).ReadToEnd()));
                    context.Response.OutputStream.Write(json, 0, json.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return url + "api/";
        }

        private static string[] Tables(string conn)
        {
            return SQLiteHelper.Query(conn, "select name from sqlite_master where type='table' and name!='sqlite_sequence' order by name")
                .Tables[0].Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void TheDatabasesAreMadeWithTheirTablesUnderAPasswordAndASecondStartUpgradesAnOldTable()
        {
            string[] conns = (string[])Start(x => InitializeDatabase.InitializeSystemConfig() && InitializeDatabase.InitializeData("1001")
                ? new[] { ConnectionManager.Get("config"), ConnectionManager.Get("data") } : null);

            Assert.Equal(Path.Combine(folder, "config.db"), new SQLiteConnectionStringBuilder(conns[0]).DataSource);
            Assert.Equal(Path.Combine(folder, "data", "1001", "data.db"), new SQLiteConnectionStringBuilder(conns[1]).DataSource);
            Assert.Equal(new[] { "md_loginduser", "md_plugin_down", "md_systemconfig" }, Tables(conns[0]));
            Assert.Equal(new[] { "md_linkman", "md_message", "md_plugin", "md_plugin_group", "md_userconfig" }, Tables(conns[1]));
            Assert.Throws<SQLiteException>(() => Tables("Data Source=" + Path.Combine(folder, "config.db")));
            Assert.Throws<SQLiteException>(() => Tables("Data Source=" + Path.Combine(folder, "data", "1001", "data.db")));
            // a data.db that isn't a database gets no tables, and that is reported
            Directory.CreateDirectory(Path.Combine(folder, "data", "1002"));
            File.WriteAllText(Path.Combine(folder, "data", "1002", "data.db"), "not a database");
            Assert.Equal(false, Start(x => InitializeDatabase.InitializeData("1002")));

            // md_systemconfig as an older version made it, with its row
            SQLiteHelper.Execute(conns[0], "drop table md_systemconfig");
            SQLiteHelper.Execute(conns[0], "create table md_systemconfig (ID integer primary key autoincrement, AutoRun int, AutoLogin int, ProxyAddress nvarchar(30))");
            SQLiteHelper.Execute(conns[0], "insert into md_systemconfig (AutoRun, AutoLogin, ProxyAddress) values (1, 0, 'proxy')");
            SQLiteConnection.ClearAllPools();

            Assert.Equal("True True True", Start(x => InitializeDatabase.InitializeSystemConfig() + " " + SystemConfig.IsAutoLogin()
                + " " + (SystemConfig.UpdateSetPlugin(true) && SystemConfig.IsSetPlugin())));
            DataTable rows = SQLiteHelper.Query(conns[0], "select * from md_systemconfig").Tables[0];
            Assert.Single(rows.Rows);
            Assert.Equal("proxy", rows.Rows[0]["ProxyAddress"]);
            Assert.True(rows.Columns.Contains("DbVersion") && rows.Columns.Contains("UpdateVer"));
        }

        [Fact]
        public void APluginIsRegisteredGroupedReorderedAndRemoved()
        {
            Assert.Equal("B:1 C:2 A:3 | B:1 C:2 | B C", Start(x =>
            {
                InitializeDatabase.InitializeSystemConfig();
                InitializeDatabase.InitializeData("1001");
                PluginGroup.AddGroup(new PluginGroupObj { GroupName = "常用", SortID = 1 });
                PluginGroup.SetDefaultGroup(0);
                int group = PluginGroup.IsExistsDefalutGroup().ID;
                foreach (string guid in new[] { "A", "B", "C" })
                {
                    // as a downloaded plug-in is installed
                    PluginObj plugin = new PluginObj { GUID = guid, Name = guid, Version = "1.0", Size = "2" };
                    PluginDown.AddDownLog(plugin);
                    plugin.PGroupID = group;
                    plugin.SortID = Plugin.GetGroupMaxSortID(group);
                    Plugin.StartPlugin(plugin);
                }
                Plugin.SaveLoactionChangeByGroup(3, "A", group);
                string order = string.Join(" ", Plugin.GetPluginByGroupID(group).Select(p => p.GUID + ":" + p.SortID));
                Plugin.DeletePluginByGuid("A");
                PluginDown.DeleteDownLog("A");
                return order + " | " + string.Join(" ", Plugin.GetPluginByGroupID(group).Select(p => p.GUID + ":" + p.SortID))
                    + " | " + string.Join(" ", PluginDown.GetDownList().Select(p => p.GUID));
            }));
        }

        [Fact]
        public void ALoginFillsTheSessionAndTheLoggedUsersOnlyWithTheRightPassword()
        {
            string url = Serve((api, body) => api != "Login" ? "" : body.Contains("pwd=right")
                ? "{\"State\":\"1\",\"Data\":[{\"UserID\":7,\"CompID\":0,\"Melvaria\":\"1001\",\"UserName\":\"nick\",\"Email\":\"n@example.com\",\"UUID\":\"u7\",\"State\":\"0\",\"NeedReg\":\"0\"}]}"
                : "{\"State\":\"0\",\"Message\":\"密码错误\"}");

            Assert.Equal("密码错误 0 0 | nick 1001 | 7 1001 n@example.com", Start(u =>
            {
                InterfaceUrl.IUrl = u;
                InitializeDatabase.InitializeSystemConfig();
                string wrong = "accepted";
                try { LoggedUser.DoLogin("1001", "wrong"); }
                catch (ExceptionUser e) { wrong = e.Message; }
                wrong += " " + UserConfig.LoggedData.Count + " " + LoggedUser.GetList().Count;

                UserObj user = LoggedUser.DoLogin("1001", "right").Single();
                // as the main window does after a login
                LoggedUser.SaveLoginInfo(user);
                UserObj saved = LoggedUser.GetList().Single();
                return wrong + " | " + UserConfig.LoggedData[7].Get("UserName") + " " + user.MelvariaNumber
                    + " | " + saved.ID + " " + saved.MelvariaNumber + " " + saved.Email;
            }, url));
        }

        /// <summary>
        /// As App.SetLoginUser fills the session of user 7 (1001) and reads the user's settings.
        /// </summary>
        private static void Login()
        {
            InitializeDatabase.InitializeSystemConfig();
            UserConfig.LoginUserID = 7;
            UserConfig.LoginMelvaria = "1001";
            LoggedUser.SaveLoginInfo(new UserObj { ID = 7, MelvariaNumber = "1001" });
            InitializeDatabase.InitializeData("1001");
            UserConfig.InitUserConfig(UserSysConfig.GetConfigInfo());
        }

        [Fact]
        public void TheChatFontAndDataFolderChosenInOneLoginAreUsedAtTheNextAndAPictureGoesToReceiveFiles()
        {
            string mine = Path.Combine(folder, "mine");
            Assert.Equal(Path.Combine(folder, "data", "1001", "ReceiveFiles", "a.jpg") + " True", Start(path =>
            {
                Login();
                // a picture inserted in a chat (ucChatMain), the chat's font, the system settings' data folder (frmSysConfig)
                string picture = UserConfig.ReceiveFiles + "a.jpg";
                File.WriteAllText(picture, "jpg");
                UserSysConfig.SetFontConfig("宋体_14_1_0_0_0,255_0_0_255");
                return picture + " " + LoggedUser.SavePrivatePath(path);
            }, mine));

            Assert.Equal("宋体_14_1_0_0_0,255_0_0_255 " + mine, Start(x =>
            {
                Login();
                return UserConfig.FontConfig + " " + UserConfig.PrivatePath;
            }));
        }

        [Fact]
        public void AListShowsTheDateOfAnotherDayOnceAndOnlyTheTimeOfToday()
        {
            DateTime today = DateTime.Today.AddHours(9.5), before = today.AddDays(-3);
            // the collected and recently viewed companies ("yyyy-MM-dd"), the recently viewed users ("HH:mm")
            Assert.Equal(before.ToString("yyyy-MM-dd") + " | " + today.ToString("yyyy-MM-dd"),
                new CompanyObj { LastViewTime = before }.LinkTime + " | " + new CompanyObj { LastViewTime = today }.LinkTime);
            Assert.Equal(before.ToString("yyyy-MM-dd") + " 09:30 | 09:30",
                new UserObj { LastViewTime = before }.LinkTime + " | " + new UserObj { LastViewTime = today }.LinkTime);
        }

        [Fact]
        public void FacadeReadsComeFromTheCacheTheSecondTime()
        {
            string url = Serve((api, body) =>
            {
                switch (api)
                {
                    case "UserInfo":
                        return "{\"State\":\"1\",\"Data\":{\"ID\":7,\"UserName\":\"nick\",\"RealName\":\"\",\"Signature\":\"\",\"Melvaria\":\"1001\",\"Email\":\"\","
                            + "\"Address\":\"\",\"City\":\"\",\"District\":\"\",\"Province\":\"\",\"Sex\":\"\"}}";
                    case "CompResources":
                        return "{\"State\":\"1\",\"comps\":[{\"ID\":5,\"GroupID\":1,\"Melvaria\":\"88886666\",\"CompName\":\"A\"}]}";
                    case "ComanyInfo":
                        return "{\"State\":\"1\",\"Data\":[{\"ID\":5,\"GroupID\":1,\"Melvaria\":\"88886666\",\"CompName\":\"A Ltd\",\"JoinLevel\":1,\"Phone\":\"\",\"Tel\":\"\","
                            + "\"Province\":\"\",\"City\":\"\",\"District\":\"\",\"Address\":\"\",\"Fax\":\"\",\"EMail\":\"\",\"Domain\":\"\",\"MainProduct\":\"valves\"}]}";
                    default:
                        return "";
                }
            });

            Assert.Equal("True nick | True True A Ltd valves", Start(u =>
            {
                InterfaceUrl.IUrl = u;
                UserObj user = User.GetInfo(7);
                // a company first listed with its short data, then read in full
                CompanyObj listed = (CompanyObj)MyResource.GetCompanyList(false).Single();
                CompanyObj company = Company.GetInfo(5, DataLevel.Level2);
                return (User.GetInfo(7) == user) + " " + user.NickName + " | " + (Company.GetInfo(5, DataLevel.Level2) == company)
                    + " " + (company == listed) + " " + company.Name + " " + company.MainProduct;
            }, url));
            Assert.Equal(1, hits["UserInfo"]);
            Assert.Equal(1, hits["ComanyInfo"]);
        }

        [Fact]
        public void AFailedRequestGivesNoCompaniesAndACollectedCompanyWithoutANumberOrDomainStillLists()
        {
            string url = Serve((api, body) => api != "GetCollectComp" ? ""
                : "{\"State\":\"1\",\"Rows\":[{\"CollectID\":3,\"CompID\":5,\"CompName\":\"A Ltd\",\"Melvaria\":null,\"Domain\":null,\"CollectDate\":\"0\"}]}");

            Assert.Equal("0 True False | A Ltd  ", Start(u =>
            {
                InterfaceUrl.IUrl = u;
                // the company tab's resources, a company looked up by its number, saving the company's info, the collected companies
                CompanyObj collected = (CompanyObj)Company.GetCollectComp(1, 20).Single();
                return Company.GetAllResouceList().Count + " " + (Company.GetCompanyInfoByMelvaria("88886666") == null) + " "
                    + Company.SaveCompany(new CompanyObj()) + " | " + collected.Name + " " + collected.MelvariaNumber + " " + collected.Domain;
            }, url));
        }
    }
}
