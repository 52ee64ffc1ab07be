/*
 * Builds SQLite connection-string text for two databases, picked by DbType: a config database and
 * a per-folder data database. The two GetSingle overloads differ in where they root the file path
 * and in whether the file name and password come from the caller. Any DbType other than config or
 * data leaves the result null.
 */
using System;
using System.Data.SqlClient;
using Galrarix;

namespace Galrarix.B.DB
{
    public static class DataConn
    {

        /// <summary>
        /// 获取本地sqlite数据库链接
        /// </summary>
        /// <param name="type">数据库类型</param>
        /// <param name="melvaria">软件MDT</param>
        /// <returns></returns>
        public static string GetSingle(DbType type,string melvaria)
        {
            string conn=null;
            if (type==DbType.config)
            {
                // config.db is appended straight onto the startup path with no separator added in
                // between.
                var root = MdUtility.StartupPath;
                conn = string.Format("Data Source={0}config.db;Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password=YOUR_DB_PASSWORD",
                    root);
            } 
            else if (type==DbType.data)
            {
                // The data database is data.db inside the folder AppUtility.Folder returns for the
                // default private path and melvaria; only the {0} placeholder, the folder, appears
                // in the text.
                string root = AppUtility.Folder(AppUtility.GetDefaultPrivatePath(), melvaria);
                conn = string.Format("Data Source={0}data.db;Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password=YOUR_DB_PASSWORD", 
                    root,melvaria);
            }
            return conn;
        }


        /// <summary>
        /// 重写方法
        /// </summary>
        /// <param name="type">数据库类型</param>
        /// <param name="melvaria">数据文件夹</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        public static string GetSingle(DbType type, string melvaria,string dbName,string pwd="YOUR_DB_PASSWORD")
        {
            string conn = null;
            if (type == DbType.config)
            {
                // Both branches of this overload start from the application base directory. config
                // puts dbName right under it, data nests it as data\melvaria\dbName, and pwd fills
                // the Password field.
                var root = AppDomain.CurrentDomain.BaseDirectory;
                conn = string.Format("Data Source={0}\\{1};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password={2}",
                    root,dbName,pwd);
            }
            else if (type == DbType.data)
            {
                var root = AppDomain.CurrentDomain.BaseDirectory;
                conn = string.Format("Data Source={0}\\data\\{1}\\{2};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password={3}", 
                    root,melvaria,dbName,pwd);
            }
            return conn;
        }
    }
}
