using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Galrarix.Data.SQLite
{
    /// <summary>
    /// Runs SQL on a SQLite connection string; a connection is opened for each call.
    /// </summary>
    public static class SQLiteHelper
    {
        /// <summary>
        /// The connection used by the calls that take no connection string.
        /// </summary>
        public static string ConnectionString { get; set; }

        public static int Execute(string sql)
        {
            return Execute(ConnectionString, sql);
        }

        public static int Execute(string conn, string sql)
        {
            return Execute(conn, sql, null);
        }

        public static DataSet Query(string conn, string sql)
        {
            return Query(conn, sql, null);
        }

        /// <summary>
        /// One page (the first is 1) of the rows that sql selects, and the count of all of them.
        /// </summary>
        public static DataSet Query(string conn, string sql, int page, int count, out int total)
        {
            return Query(conn, sql, page, count, out total, null);
        }

        internal static DataSet Query(string conn, string sql, int page, int count, out int total, IList<SQLiteParameter> parameters)
        {
            DataSet all = Query(conn, "select count(*) from (" + sql + ")", parameters);
            total = System.Convert.ToInt32(all.Tables[0].Rows[0][0]);
            List<SQLiteParameter> ps = new List<SQLiteParameter>(parameters ?? new SQLiteParameter[0]);
            ps.Add(new SQLiteParameter("@pageLimit", count));
            ps.Add(new SQLiteParameter("@pageOffset", (page - 1) * count));
            return Query(conn, "select * from (" + sql + ") limit @pageLimit offset @pageOffset", ps);
        }

        internal static int Execute(string conn, string sql, IList<SQLiteParameter> parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                connection.Open();
                return Execute(connection, null, sql, parameters);
            }
        }

        internal static DataSet Query(string conn, string sql, IList<SQLiteParameter> parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                connection.Open();
                return Query(connection, null, sql, parameters);
            }
        }

        internal static int Execute(SQLiteConnection connection, SQLiteTransaction transaction, string sql, IList<SQLiteParameter> parameters)
        {
            using (SQLiteCommand cmd = Command(connection, transaction, sql, parameters))
                return cmd.ExecuteNonQuery();
        }

        internal static DataSet Query(SQLiteConnection connection, SQLiteTransaction transaction, string sql, IList<SQLiteParameter> parameters)
        {
            using (SQLiteCommand cmd = Command(connection, transaction, sql, parameters))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        private static SQLiteCommand Command(SQLiteConnection connection, SQLiteTransaction transaction, string sql, IList<SQLiteParameter> parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, connection, transaction);
            if (parameters != null)
                foreach (SQLiteParameter p in parameters)
                    cmd.Parameters.Add(new SQLiteParameter(p.ParameterName, p.Value));
            return cmd;
        }
    }
}
