using System;
using System.Data;
using System.IO;
using ExcelDataReader;

namespace Interop.Office.Core
{
	/// <summary>
	/// 读取 Excel 文件（.xls/.xlsx），by ExcelDataReader in Excel's place
	/// </summary>
	internal class ExcelOperate
	{
		/// <summary>
		/// 读取第 sheetIndex 个工作表（从 1 起）的单元格：表的第 0 行是工作表的第一行，不作列标题
		/// </summary>
		internal DataTable GetTableFromExcel(string path, int sheetIndex)
		{
			DataTable dt = new DataTable();
			using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(fs))
			{
				for (int i = 1; i < sheetIndex; i++)
				{
					reader.NextResult();
				}
				while (reader.Read())
				{
					while (dt.Columns.Count < reader.FieldCount)
					{
						dt.Columns.Add(null, typeof(object));
					}
					DataRow dr = dt.NewRow();
					for (int c = 0; c < reader.FieldCount; c++)
					{
						dr[c] = reader.GetValue(c) ?? "";
					}
					dt.Rows.Add(dr);
				}
			}
			return dt;
		}
	}
}
