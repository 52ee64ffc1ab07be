using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using Galrarix.Data.SQLite;

namespace Galrarix.Data
{
    /// <summary>
    /// Data access to one table (TableName) of the database registered under ConnectionKey in ConnectionManager.
    /// Values go into the SQL as parameters; an expression Col and an @in list are written as the caller gives them.
    /// Rows are keyed by their ID column.
    /// </summary>
    public abstract class BaseDAL
    {
        private SQLiteConnection m_connection;
        private SQLiteTransaction m_transaction;

        public abstract string TableName { get; }

        public abstract string ConnectionKey { get; }

        #region 事务
        /// <summary>
        /// Starts a transaction: until CommitCommand or RollbackCommand, this DAL's calls run inside it.
        /// </summary>
        public void BeginCommand()
        {
            m_connection = new SQLiteConnection(ConnectionManager.Get(ConnectionKey));
            m_connection.Open();
            m_transaction = m_connection.BeginTransaction();
        }

        public void CommitCommand()
        {
            m_transaction.Commit();
            EndCommand();
        }

        public void RollbackCommand()
        {
            m_transaction.Rollback();
            EndCommand();
        }

        private void EndCommand()
        {
            m_transaction.Dispose();
            m_connection.Dispose();
            m_transaction = null;
            m_connection = null;
        }
        #endregion

        #region 增删改
        public int Add(List<Col> cols)
        {
            return Add(cols.ToArray());
        }

        public int Add(params Col[] cols)
        {
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (Col c in cols)
            {
                if (names.Length > 0)
                {
                    names.Append(",");
                    values.Append(",");
                }
                names.Append("[").Append(c.Name).Append("]");
                values.Append(Value(c, ps));
            }
            return Execute(string.Format("insert into {0} ({1}) values ({2})", TableName, names, values), ps);
        }

        /// <summary>
        /// Updates the rows that match every search; with none, every row.
        /// </summary>
        public int Update(List<Col> cols, params SearchParameter[] searchs)
        {
            return Update(cols.ToArray(), searchs);
        }

        public int Update(Col[] cols, params SearchParameter[] searchs)
        {
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            StringBuilder set = new StringBuilder();
            foreach (Col c in cols)
            {
                if (set.Length > 0)
                    set.Append(",");
                set.Append("[").Append(c.Name).Append("]=").Append(Value(c, ps));
            }
            return Execute(string.Format("update {0} set {1}{2}", TableName, set, Where(searchs, ps)), ps);
        }

        public int Update(int id, Col[] cols)
        {
            return Update(cols, new SearchParameter("ID", id));
        }

        public int Delete(int id)
        {
            return Delete(new SearchParameter("ID", id));
        }

        public int Delete(List<SearchParameter> searchs)
        {
            return Delete(searchs.ToArray());
        }

        public int Delete(params SearchParameter[] searchs)
        {
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            return Execute(string.Format("delete from {0}{1}", TableName, Where(searchs, ps)), ps);
        }
        #endregion

        #region 查询
        public DataSet GetInfo(int id)
        {
            return GetList("*", "", new SearchParameter("ID", id));
        }

        public DataSet GetList()
        {
            return GetList("*", "", new SearchParameter[0]);
        }

        public DataSet GetList(string orderby, params SearchParameter[] searchs)
        {
            return GetList("*", orderby, searchs);
        }

        public DataSet GetList(string orderby, List<SearchParameter> searchs)
        {
            return GetList("*", orderby, searchs.ToArray());
        }

        public DataSet GetList(string fields, string orderby, List<SearchParameter> searchs)
        {
            return GetList(fields, orderby, searchs.ToArray());
        }

        public DataSet GetList(string fields, string orderby, params SearchParameter[] searchs)
        {
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            return Query(Select(fields, orderby, searchs, ps), ps);
        }

        /// <summary>
        /// One page (the first is 1) of the rows that match; total gets the count of all that match.
        /// </summary>
        public DataSet GetList(int page, int count, string orderby, ref int total, params SearchParameter[] searchs)
        {
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            return SQLiteHelper.Query(ConnectionManager.Get(ConnectionKey), Select("*", orderby, searchs, ps), page, count, out total, ps);
        }
        #endregion

        #region SQL
        private string Select(string fields, string orderby, SearchParameter[] searchs, List<SQLiteParameter> ps)
        {
            string sql = string.Format("select {0} from {1}{2}", string.IsNullOrEmpty(fields) ? "*" : fields, TableName, Where(searchs, ps));
            if (!string.IsNullOrEmpty(orderby) && orderby.Trim().Length > 0)
                sql += " order by " + orderby;
            return sql;
        }

        private static string Value(Col c, List<SQLiteParameter> ps)
        {
            if (c.IsExpression)
                return System.Convert.ToString(c.Value);
            return Parameter(c.Value, ps);
        }

        private static string Parameter(object value, List<SQLiteParameter> ps)
        {
            string name = "@p" + ps.Count;
            ps.Add(new SQLiteParameter(name, value ?? System.DBNull.Value));
            return name;
        }

        private static string Where(SearchParameter[] searchs, List<SQLiteParameter> ps)
        {
            if (searchs == null || searchs.Length == 0)
                return "";
            StringBuilder sb = new StringBuilder(" where ");
            for (int i = 0; i < searchs.Length; i++)
            {
                SearchParameter s = searchs[i];
                if (i > 0)
                    sb.Append(" and ");
                sb.Append("[").Append(s.Field).Append("]");
                switch (s.Operate)
                {
                    case OperateChar.大于: sb.Append(">").Append(Parameter(s.Value, ps)); break;
                    case OperateChar.大于等于: sb.Append(">=").Append(Parameter(s.Value, ps)); break;
                    case OperateChar.小于: sb.Append("<").Append(Parameter(s.Value, ps)); break;
                    case OperateChar.小于等于: sb.Append("<=").Append(Parameter(s.Value, ps)); break;
                    case OperateChar.like: sb.Append(" like ").Append(Parameter(s.Value, ps)); break;
                    case OperateChar.@in: sb.Append(" in (").Append(s.Value).Append(")"); break;
                    default: sb.Append("=").Append(Parameter(s.Value, ps)); break;
                }
            }
            return sb.ToString();
        }

        private int Execute(string sql, List<SQLiteParameter> ps)
        {
            if (m_transaction != null)
                return SQLiteHelper.Execute(m_connection, m_transaction, sql, ps);
            return SQLiteHelper.Execute(ConnectionManager.Get(ConnectionKey), sql, ps);
        }

        private DataSet Query(string sql, List<SQLiteParameter> ps)
        {
            if (m_transaction != null)
                return SQLiteHelper.Query(m_connection, m_transaction, sql, ps);
            return SQLiteHelper.Query(ConnectionManager.Get(ConnectionKey), sql, ps);
        }
        #endregion
    }
}
