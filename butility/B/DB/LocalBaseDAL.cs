using System.Collections.Generic;
using System.Data;
using Galrarix.Data;
using Galrarix.Data.SQLite;

namespace Galrarix.B.DB
{
    /// <summary>
    /// The base of the local databases' DALs (keys "config" and "data"). The first DAL of a table made in
    /// a process runs the table's ExecutUpgrade once.
    /// </summary>
    public abstract class LocalBaseDAL : BaseDAL
    {
        private static readonly HashSet<string> upgraded = new HashSet<string>();

        protected LocalBaseDAL()
        {
            string key = ConnectionManager.Get(ConnectionKey) + "|" + TableName;
            lock (upgraded)
            {
                if (!upgraded.Add(key))
                    return;
            }
            ExecutUpgrade();
        }

        /// <summary>
        /// Adds what an older database lacks in this DAL's table.
        /// </summary>
        protected abstract void ExecutUpgrade();

        protected bool IsExistColumn(string column, DbType db, DataTable columnInfo)
        {
            return columnInfo.Columns.Contains(column);
        }

        protected void ExectSql(string sql, DbType db)
        {
            SQLiteHelper.Execute(ConnectionManager.Get(db.ToString()), sql);
        }
    }
}
