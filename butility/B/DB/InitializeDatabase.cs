/*
 * Creates or upgrades two password-keyed SQLite files: a config database and a data database for a
 * given melvaria. Each init method gets a connection string from DataConn, registers it with
 * ConnectionManager and cuts the file path out of it. It then either upgrades an existing file
 * through ExecuteTable or creates the folder and file, sets the password and runs ExecuteTable.
 * ExecuteTable compares the tables in sqlite_master with a map of table names to CREATE scripts
 * from GetSystemTable or GetPersonalTable, and runs only the scripts for missing tables. A failed
 * create deletes the file and retries, limited by a counter that both init methods share.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Galrarix.Data;
using Galrarix.Data.SQLite;
using System.Data.SQLite;
namespace Galrarix.B.DB
{
    /// <summary>
    /// 初始化
    /// </summary>
    public static class InitializeDatabase
    {
        /// <summary>
        /// Shared by both init methods and overwritten by each call, so after InitializeData it no
        /// longer holds the config string.
        /// </summary>
        private static string connStr = "";
        /// <summary>
        /// Counts calls of both init methods together, retries included, and nothing shown resets
        /// it, so attempts spent on the config database reduce those left for the data database.
        /// </summary>
        private static int CreateCount = 0;
        /// <summary>
        /// With 3, a fresh config create that keeps failing runs at most three times: the calls at
        /// CreateCount 1 and 2 retry, and the third, at 3, stops and returns false.
        /// </summary>
        private static int MaxCreateCount = 3; 
        /// <summary>
        /// Serializes ExecuteTable, so two callers never check and create tables at the same time,
        /// even on different databases, because one lock object covers both.
        /// </summary>
        private static object objdb = new object();
        /// <summary>
        /// 初始化系统
        /// </summary>
        /// <returns></returns>
        public static bool InitializeSystemConfig()
        {
            // Counted before anything can fail, so every attempt, each recursive retry included,
            // uses up one of the shared attempts.
            CreateCount++;
            bool ris = false;
            connStr = DataConn.GetSingle(DbType.config, "");//取得连接
            // Registered under "config" before the file is checked or created, so the string stays
            // registered even when the create fails.
            ConnectionManager.Add("config", connStr);
            // For a string such as Data Source=C:\db\cfg.db;Password=p, pathStart is 12 (just
            // after the first '='), lastSeparator points at the last backslash and firstSemicolon
            // at the ';'. That gives folder C:\db and mdtpath C:\db\cfg.db.
            int pathStart = connStr.IndexOf('=') + 1;
            int lastSeparator = connStr.LastIndexOfAny(new[] { '\\', '/' });
            int firstSemicolon = connStr.IndexOf(';');
            // The string needs a '\' or '/' and a ';' after the first '='. Otherwise a length
            // comes out negative and Substring throws ArgumentOutOfRangeException, and because
            // this runs before the try, the exception reaches the caller.
            string folder = connStr.Substring(pathStart, lastSeparator - pathStart);
            string mdtpath = connStr.Substring(pathStart, firstSemicolon - pathStart);
            // An existing file is only upgraded: missing tables are created, its password is not
            // changed, and SQLiteHelper.ConnectionString is not set on this path.
            if (System.IO.File.Exists(mdtpath))
            {
                ris = ExecuteTable(DbType.config, connStr);// 是否需要升级
            }
            else
            {
                try
                {
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    //数据库的名字
                    SQLiteConnection.CreateFile(mdtpath);
                    SQLiteConnection mckf = new SQLiteConnection(connStr);
                    mckf.Open();
                    // Keys the file with the password of the connection string, which later
                    // connections give.
                    mckf.ChangePassword(new SQLiteConnectionStringBuilder(connStr).Password);
                    // Sets the helper's shared connection string before the tables are made;
                    // ExecuteTable still receives the string passed to it explicitly.
                    Galrarix.Data.SQLite.SQLiteHelper.ConnectionString = connStr;
                    // A failed table script comes back as false, not as an exception, so the new
                    // file is neither deleted nor retried and stays with tables missing until a
                    // later call upgrades it.
                    ris = ExecuteTable(DbType.config, connStr);// 是否需要升级
                    mckf.Close();
                }
                catch (Exception)
                {
                    // 删除没用的数据库文件
                    System.IO.File.Delete(mdtpath);
                    // Only exceptions thrown inside the try reach here. The half-made file is
                    // deleted, and a retry runs while the shared count is below MaxCreateCount;
                    // otherwise ris stays false.
                    if (CreateCount < MaxCreateCount)
                    {
                        // The retry starts over and fetches the connection string again, and its
                        // result becomes this call's result.
                        ris = InitializeSystemConfig();
                    }
                }
            }
            // True means the tables exist or were created; false covers a failed table script and
            // a create that ran out of attempts.
            return ris;
        }
        /// <summary>
        /// 初始化数据库
        /// </summary>
        /// <returns></returns>
        public static bool InitializeData(string melvaria)
        {
            // Rejected before CreateCount rises, so a null or empty melvaria uses none of the
            // shared attempts.
            if (string.IsNullOrEmpty(melvaria))
            {
                return false;
            }
            CreateCount++;
            bool ris = false;
            // The connection string is built from melvaria, and the same parsing rules as the config
            // database apply to it.
            connStr = DataConn.GetSingle(DbType.data,melvaria);//取得连接
            // Registered under "data" before the file is checked, just as the config string is
            // registered under "config".
            ConnectionManager.Add("data", connStr);
            int pathStart = connStr.IndexOf('=') + 1;
            int lastSeparator = connStr.LastIndexOfAny(new[] { '\\', '/' });
            int firstSemicolon = connStr.IndexOf(';');
            // The same cut as for the config file: the path runs from just after the first '=' to
            // the first ';', the folder ends at the last '\' or '/', and both characters must be
            // present.
            string folder = connStr.Substring(pathStart, lastSeparator - pathStart);
            string mdtpath = connStr.Substring(pathStart, firstSemicolon - pathStart);
            // An existing data file is upgraded with GetPersonalTable's scripts, and no password
            // change happens on this path.
            if (System.IO.File.Exists(mdtpath))
            {
                ris = ExecuteTable(DbType.data, connStr);// 是否需要升级
            }
            else
            {
                try
                {
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    //数据库的名字
                    SQLiteConnection.CreateFile(mdtpath);
                    SQLiteConnection mckf = new SQLiteConnection(connStr);
                    mckf.Open();
                    // The data file gets the Password from its own connection string, which need
                    // not match the config file's.
                    mckf.ChangePassword(new SQLiteConnectionStringBuilder(connStr).Password);
                    SQLiteHelper.ConnectionString = connStr;
                    ris = ExecuteTable(DbType.data, connStr);// 是否需要升级
                    mckf.Close();
                }
                catch (Exception)
                {
                    // 删除没用的数据库文件
                    System.IO.File.Delete(mdtpath);//没用的数据库文件
                    
                    // Because the count is shared, a failing data create gets fewer retries if the
                    // config database already used attempts; at CreateCount 3 or more it gets
                    // none.
                    if (CreateCount < MaxCreateCount)
                    {
                        ris = InitializeData(melvaria);
                    }
                }
            }
            return ris;
        }
        /// <summary>
        /// 执行Table操作
        /// </summary>
        /// <returns>false when the table list can't be read or a script fails</returns>
        private static bool ExecuteTable(DbType type, string conn)
        {
            // Held across reading the table list and running the scripts, so no other caller can
            // create a table between the check and the CREATE.
            lock (objdb)
            {
                try
                {
                    DataTable opk = new DataTable();
                    List<string> hi = new List<string>();
                    Dictionary<string, string> di = new Dictionary<string, string>();
                    switch (type)
                    {
                        case DbType.config:
                            // Lists existing tables by name. sqlite_sequence is left out because
                            // SQLite creates it itself for AUTOINCREMENT tables, and no script is
                            // keyed by it.
                            DataTable azl = SQLiteHelper.Query(conn, "select name from sqlite_master where type='table' and name!='sqlite_sequence' order by name").Tables[0];
                            hi = new List<string>();
                            foreach (DataRow mck in azl.Rows)
                            {
                                hi.Add(mck["name"].ToString());
                            }
                            // Maps each table name to its CREATE script; these names are matched
                            // against the list read above.
                            di = GetSystemTable();
                            break;
                        case DbType.data:
                            DataTable baz = SQLiteHelper.Query(conn, "select name from sqlite_master where type='table' and name!='sqlite_sequence' order by name").Tables[0];
                            hi = new List<string>();
                            foreach (DataRow mck in baz.Rows)
                            {
                                hi.Add(mck["name"].ToString());
                            }
                            di = GetPersonalTable();
                            break;
                    }
                    // Each defined table whose name is not in the file gets its CREATE run. Tables
                    // that already exist are never altered, so a column added to a script reaches
                    // only files where that table is new.
                    foreach (KeyValuePair<string, string> skw in di)
                    {
                        // A file with no tables, such as a newly created one, gets every script.
                        if (hi.Count == 0)
                        {
                            SQLiteHelper.Execute(conn, skw.Value);
                        }
                        else if (MdConvert.ToString(hi.Find(delegate(string aaz) { return aaz == skw.Key; }), "") == "")
                        {
                            // For example, with md_message and md_plugin present, the key
                            // md_userconfig finds no match and its script runs, while md_plugin is
                            // skipped.
                            SQLiteHelper.Execute(conn, skw.Value);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, in the query or in a script, gives false. Tables created before
                    // it stay, and a later call creates only the ones still missing.
                    return false;
                }
            }
            // Also reached for DbType.Other, which matches no case, leaves the script map empty
            // and creates nothing.
            return true;
        }
         /// <summary>
        /// 取得系统数据库
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, string> GetSystemTable()
        {
            // Each key must equal the table name in its script. A mismatch makes the table look
            // missing on every run; its CREATE then fails on the existing table, and ExecuteTable
            // returns false.
            Dictionary<string, string> di = new Dictionary<string, string>();
            StringBuilder sb = new StringBuilder();
            sb.Append(" CREATE TABLE[md_loginduser] (                        ");
            sb.Append(" [ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,     ");
            sb.Append(" [UserID]  int,                                       ");
            sb.Append(" [CompID] int DEFAULT 0,                              ");
            sb.Append(" [UserType] int,                                      ");
            sb.Append(" [NickName] nvarchar(30),                             ");
            sb.Append(" [Melvaria] nvarchar(50),                                  ");
            sb.Append(" [LoginType] int,                                     ");
            sb.Append(" [DataPath] nvarchar(50),                             ");
            sb.Append(" [Email] nvarchar(50),                                ");
            sb.Append(" [Phone] nvarchar(50),                                ");
            sb.Append(" [UpdateTime] datetime  )                             ");
            di.Add("md_loginduser", sb.ToString());

            sb = new StringBuilder();
            sb.Append(" CREATE TABLE[md_systemconfig] (                       ");
            sb.Append("  [ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,     ");
            sb.Append("  [AutoRun] int,                                       ");          
            sb.Append("  [AutoLogin] int,                                     ");

            sb.Append("  [ProxyAddress] nvarchar(30),                         ");
            sb.Append("  [ProxyPort]          int,                            ");
            sb.Append("  [ProxyUser] nvarchar(60),                         ");
            sb.Append("  [ProxyPass] nvarchar(60),                         ");

            sb.Append("  [HttpAddress] nvarchar(30),                       ");
            sb.Append("  [HttpPort]   int,                                 ");
            sb.Append("  [HttpUser] nvarchar(60),                          ");
            sb.Append("  [HttpPass] nvarchar(60),                          ");

            
            // StartProxy and StartHttp default to -1 while IsSetPlugin defaults to 1, so rows
            // inserted without these columns take those values.
            sb.Append("  [StartProxy]     int DEFAULT -1,                   ");
            sb.Append("  [DbVersion] nvarchar(60),                         ");
            sb.Append("  [IsSetPlugin] int DEFAULT 1,                       ");
            sb.Append("  [UpdateVer] varchar(1000) ,                       ");
            sb.Append("  [StartHttp] int DEFAULT -1 )                       ");
            


         
            di.Add("md_systemconfig", sb.ToString());

            sb = new StringBuilder();
            sb.Append("CREATE TABLE[md_plugin_down] (                   ");
            sb.Append("[ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT, ");
            sb.Append("[Name] nvarchar(50),                             ");
            sb.Append("[SoftID] int,                                    ");
            sb.Append("[GUID] nvarchar(32),                             ");
            sb.Append("[Description] nvarchar(400),                     ");
            sb.Append("[Version] nvarchar(20),                          ");
            sb.Append("[SortID] int DEFAULT 0,                          ");
            sb.Append("[Icon] blob,                                     ");
            sb.Append("[CPath] nvarchar(500),                            ");
            sb.Append("[PluginPath] nvarchar(100),                      ");
            sb.Append("[Size] nvarchar(50) )                            ");
            di.Add("md_plugin_down", sb.ToString());

            return di;
        }

        /// <summary>
        /// 取得个人数据库
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, string> GetPersonalTable()
        {
            // Follows the same rule that each key equals its table name as GetSystemTable; these
            // five tables go into the data database.
            Dictionary<string, string> di = new Dictionary<string, string>();
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TABLE[md_message] (                         ");
            sb.Append("[ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,   ");
            sb.Append("[FriendCompID] int,                                ");
            sb.Append("[FriendCompName] nvarchar(50),                     ");
            sb.Append("[FriendCompMelvaria] nvarchar(100),                     ");
            sb.Append("[FriendID]     int,                                ");
            sb.Append("[FriendMelvaria] nvarchar(20),                          ");
            sb.Append("[FriendName] nvarchar(50),                         ");
            sb.Append("[Content] nvarchar(2500),                          ");
            sb.Append("[MsgDirect] varchar(1),                            ");
            sb.Append("[MsgType] varchar(1),                              ");
            sb.Append("[FilePath] nvarchar(200),                          ");
            sb.Append("[Status]   int,                                    ");
            sb.Append("[CreateTime] datetime) ");
            di.Add("md_message", sb.ToString());

            sb = new StringBuilder();
            sb.Append(" CREATE TABLE[md_plugin] (                         ");
            sb.Append(" [ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,  ");
            sb.Append(" [Name] nvarchar(50),                              ");
            sb.Append(" [SoftID] int,                                     ");
            sb.Append(" [GUID] nvarchar(32),                              ");
            sb.Append(" [Description] nvarchar(400),                      ");
            sb.Append(" [Version] nvarchar(20),                           ");
            sb.Append(" [SortID]         int,                             ");
            sb.Append(" [Icon]         blob,                              ");
            sb.Append(" [GroupID] int DEFAULT 0,                          ");
            sb.Append(" [CPath] nvarchar(500),                            ");
            sb.Append(" [Size] nvarchar(50),                              ");
            sb.Append(" [PluginPath] nvarchar(100) )                      ");
            di.Add("md_plugin", sb.ToString());

            sb = new StringBuilder();
            sb.Append(" CREATE TABLE[md_userconfig] (                    ");
            sb.Append(" [ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT, ");
            sb.Append(" [TopMost] char(1),                               ");
            sb.Append(" [DesktopDock]    char(1),                        ");
            sb.Append(" [CloseType]    char(1),                          ");
            sb.Append(" [ChatMerge]  char(1),                            ");
            sb.Append(" [Blink]     char(1),                             ");
            sb.Append(" [Popup] nvarchar(254),                           ");
            sb.Append(" [Shake]     char(1),                             ");
            sb.Append(" [EnabledLock] char(1),                           ");
            sb.Append(" [LockType]   char(1),                            ");
            sb.Append(" [Voice]  char(1),                                ");
            sb.Append("  [DbVersion] nvarchar(60),                       ");
            sb.Append(" [IsRememberPass] int,                            ");
            sb.Append(" [PassWord] nvarchar(30),                         ");
            sb.Append(" [FontConfig] nvarchar(100),                      ");
            sb.Append(" [MainLeft] nvarchar(50),                          ");
            sb.Append(" [MainTop] nvarchar(50),                           ");
            sb.Append(" [Skin] nvarchar(50),                              ");
            sb.Append(" [LockPassWord] nvarchar(20) )");
            di.Add("md_userconfig", sb.ToString());
            sb = new StringBuilder();
            sb.Append("CREATE TABLE[md_linkman] (                       ");
            sb.Append("[ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT, ");
            sb.Append("[FriendID] int,                                  ");
            sb.Append("[FriendMelvaria] nvarchar(50),                        ");
            sb.Append("[FriendName] nvarchar(50),                       ");
            sb.Append("[LinkTime] date ,                                ");
            sb.Append("[MsgType] char(1),                               ");
            sb.Append(" [FilePath] nvarchar(1000),                      ");
            sb.Append(" [Content] nvarchar(2000)    )                   ");
            di.Add("md_linkman", sb.ToString());

            sb = new StringBuilder();
            sb.Append(" CREATE TABLE[md_plugin_group] (   ");
            sb.Append(" [ID] integer NOT NULL PRIMARY KEY AUTOINCREMENT,[SortID] int,");
            sb.Append("  [GroupName] nvarchar(50) ,[IsDefaultGroup] int DEFAULT 0 )   ");
            di.Add("md_plugin_group", sb.ToString());

            

            return di;
        }

      



    }

    /// <summary>
    /// Selects the table set that ExecuteTable compares with: config uses GetSystemTable and data
    /// uses GetPersonalTable, while Other has no case, so nothing is created for it.
    /// </summary>
    public enum DbType
    {
        config = 0,
        data = 1,
        Other = 99
    }
}
