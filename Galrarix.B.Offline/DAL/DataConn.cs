using Galrarix.Data;
using Galrarix.Data.SQLite;
using System.Data.SQLite;

namespace Galrarix.B.DAL
{
    public static class DataConn
    {
        /// <summary>
        /// Builds a connection string whose file is fileName under the offline startup path.
        /// </summary>
        public static string GetSingle(string fileName)
        {
            string path = AppUtility.GetStartupPath(true);
            return string.Format("Data Source={0}{1};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;", path, fileName);
        }

        /// <summary>
        /// isoffline is passed to AppUtility.GetStartupPath to choose the folder that prefixes fileName.
        /// </summary>
        public static string GetSingle(string fileName,bool isoffline)
        {
            string path = AppUtility.GetStartupPath(isoffline);
            return string.Format("Data Source={0}{1};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;", path, fileName);
        }

        /// <summary>
        /// fileName is appended straight to strSourcePath, so the path must end with its separator.
        /// A "\" in the path (as JieYa writes it) stands for this system's separator: SQLite opens the path as given.
        /// </summary>
        public static string GetSingle(string fileName,string strSourcePath)
        {
            return string.Format("Data Source={0}{1};Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password=DB_PASSWORD_PLACEHOLDER", strSourcePath.Replace('\\', System.IO.Path.DirectorySeparatorChar), fileName);
        }
    }
}
