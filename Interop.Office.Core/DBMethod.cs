using System;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace Interop.Office.Core
{
	/// <summary>
	/// 工具集的两个数据库（属性库、标准件库）
	/// </summary>
	internal enum dbnames
	{
		property,
		gb
	}

	/// <summary>
	/// 一个数据库文件上的查询和执行。The forms' SQL is Access-style; SQLite reads it as written, all but the
	/// Access counter type "autoincrement(n)", which becomes SQLite's "integer" (with the table's primary key
	/// it numbers the rows the same way).
	/// </summary>
	internal class DBMethod
	{
		private string connStr;

		internal DBMethod(string dbFile)
		{
			connStr = "Data Source=" + dbFile;
		}

		/// <summary>
		/// 查询，返回结果表
		/// </summary>
		internal DataTable DBTable(string sql)
		{
			DataTable dt = new DataTable();
			using (SQLiteConnection conn = new SQLiteConnection(connStr))
			using (SQLiteDataAdapter da = new SQLiteDataAdapter(sql, conn))
			{
				da.Fill(dt);
			}
			return dt;
		}

		/// <summary>
		/// 执行，返回受影响的行数
		/// </summary>
		internal int Excute(string sql)
		{
			return Excute(sql, null, null);
		}

		/// <summary>
		/// 带参数执行：paramNames[i] 取值 values[i]
		/// </summary>
		internal int Excute(string sql, string[] paramNames, object[] values)
		{
			sql = Regex.Replace(sql, @"\bautoincrement\s*\(\s*\d+\s*\)", "integer", RegexOptions.IgnoreCase);
			using (SQLiteConnection conn = new SQLiteConnection(connStr))
			using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
			{
				if (paramNames != null)
				{
					for (int i = 0; i < paramNames.Length; i++)
					{
						cmd.Parameters.AddWithValue(paramNames[i], values[i] ?? DBNull.Value);
					}
				}
				conn.Open();
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 查询第一行第一列的值
		/// </summary>
		internal object FirstValue(string sql)
		{
			using (SQLiteConnection conn = new SQLiteConnection(connStr))
			using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
			{
				conn.Open();
				return cmd.ExecuteScalar();
			}
		}
	}
}
