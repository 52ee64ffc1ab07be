/*
 * Extends BaseDAL with row-based insert and update, an existence check and raw SQL queries for the
 * offline tables, leaving subclasses to supply only TableName. InsertNew and Update copy every
 * column of a DataRow, in column order, into a Col array and pass it to the base Add or Update.
 * Each returns true when the base reports a count above zero. The connection key starts as
 * "default" and can be replaced through ConnectionKeyExt; set it before running queries.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问基类
    /// </summary>
    public abstract class OfflineBaseDAL:BaseDAL
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OfflineBaseDAL()
        {
        }
        #endregion

        #region 属性
        /// <summary>
        /// ConnectionKeyExt can only write this key, and the ConnectionKey override can only read
        /// it. GetListExecSql resolves its connection with ConnectionManager.Get on this key.
        /// </summary>
        private string m_Conkey = "default";
        public string ConnectionKeyExt
        {
            set { m_Conkey = value; }
        }
        public override string ConnectionKey
        {
            get { return m_Conkey; }
        }
        #endregion
        #region   增加操作
        /// <summary>
        /// 添加一条数据库记录
        /// </summary>
        /// <param name="dr">DataRow对象</param>
        /// <returns>bool</returns>
        public bool InsertNew(DataRow dr)
        {
            Col[] c = new Col[dr.Table.Columns.Count];
            DataTable drc = dr.Table;
            int i = 0;
            foreach (DataColumn dc in drc.Columns)
            {
                Col c1 = new Col(dc.ColumnName, dr[dc.ColumnName], false);
                c[i] = c1;
                i = i + 1;

            }
            return base.Add(c) > 0;
        }
        #endregion

        #region   修改操作
        /// <summary>
        /// 更新一条数据库记录
        /// </summary>
        /// <param name="dr">DataRow对象</param>
        /// <returns>bool</returns>
        public virtual bool Update(DataRow dr)
        {
            Col[] c = new Col[dr.Table.Columns.Count];
            DataTable drc = dr.Table;
            int i = 0;
            // The row must have an Id column that holds an integer. A missing column, DBNull
            // (which becomes an empty string) or text such as "12a" throws rather than returning
            // false. Id is also sent as one of the columns.
            int id = int.Parse(dr["Id"].ToString());
            foreach (DataColumn dc in drc.Columns)
            {
                Col c1 = new Col(dc.ColumnName, dr[dc.ColumnName], false);
                c[i] = c1;
                i = i + 1;
            }
            return base.Update(id, c) > 0;
        }

        #endregion

        #region   查询操作
        /// <summary>
        /// 是否存在指定id的记录
        /// </summary>
        /// <param name="id">记录id</param>
        /// <returns>bool</returns>
        public virtual bool IsExist(int id)
        {
            DataSet ds = base.GetInfo(id);
            if (ds == null)
            {
                return false;
            }
            if (ds.Tables.Count <= 0)
            {
                return false;
            }
            // A first table with 0 rows counts as absent, and so does a null DataSet or one with
            // no tables.
            if (ds.Tables[0].Rows.Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行Sql语句并返回数据集DataSet
        /// </summary>
        /// <param name="strSql">Sql语句</param>
        /// <returns>DataSet</returns>
        public DataSet GetListExecSql(string strSql)
        {
            return SQLiteHelper.Query(ConnectionManager.Get(ConnectionKey), strSql);
        }
        /// <summary>
        /// 执行Sql语句并返回数据集DataSet
        /// </summary>
        /// <param name="strSql">Sql语句</param>
        /// <returns>DataSet</returns>
        public DataSet GetListExecSql(string strSql, int page, int count, ref int nTotal)
        {
            // The ref argument is forwarded as out, so its incoming value is ignored and the
            // helper writes the total.
            return SQLiteHelper.Query(ConnectionManager.Get(ConnectionKey), strSql, page, count, out nTotal);
        }
        #endregion
    }

   
}
