using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	/// <summary>
	/// 编辑一个数据表（主键列 id）：增删改行，bCanEditColumn 时可加列；确定时写回数据库
	/// </summary>
	internal class DisplayTable : Form
	{
		private string tbName;
		private string strWhere;
		private DBMethod db;
		private DataTable dt;
		private DataGridView dgv = new DataGridView();
		private TextBox txtColumn = new TextBox();
		private Button btnAddColumn = new Button();
		internal bool bCanEditColumn = true;
		// 列名 → 显示的标题；标题为空的列不显示
		internal Hashtable htColumnNames;

		internal DisplayTable(string tableName, DBMethod mydb, string where)
		{
			tbName = tableName;
			db = mydb;
			strWhere = where;
			ClientSize = new System.Drawing.Size(600, 400);
			StartPosition = FormStartPosition.CenterParent;
			Panel panel = new Panel();
			panel.Dock = DockStyle.Bottom;
			// 与窗体同宽，右锚定的“确定”才留在右边
			panel.Width = ClientSize.Width;
			panel.Height = 32;
			txtColumn.SetBounds(6, 6, 120, 21);
			btnAddColumn.Text = "添加列";
			btnAddColumn.SetBounds(132, 5, 75, 23);
			btnAddColumn.Click += new EventHandler(btnAddColumn_Click);
			Button btnOK = new Button();
			btnOK.Text = "确定";
			btnOK.SetBounds(519, 5, 75, 23);
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.Click += new EventHandler(btnOK_Click);
			panel.Controls.AddRange(new Control[] { txtColumn, btnAddColumn, btnOK });
			dgv.Dock = DockStyle.Fill;
			Controls.Add(dgv);
			Controls.Add(panel);
			Load += new EventHandler(DisplayTable_Load);
		}

		internal string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		private void DisplayTable_Load(object sender, EventArgs e)
		{
			txtColumn.Visible = bCanEditColumn;
			btnAddColumn.Visible = bCanEditColumn;
			Fill();
		}

		private void Fill()
		{
			string sql = "select * from [" + tbName + "]";
			if (strWhere.Length > 0) sql += " where " + strWhere;
			dt = db.DBTable(sql);
			dgv.DataSource = dt;
			if (htColumnNames == null) return;
			foreach (DictionaryEntry de in htColumnNames)
			{
				DataGridViewColumn col = dgv.Columns[de.Key.ToString()];
				if (col == null) continue;
				if (de.Value.ToString().Length == 0) col.Visible = false;
				else col.HeaderText = de.Value.ToString();
			}
		}

		/// <summary>
		/// 把改过的行写回数据库
		/// </summary>
		private void Save()
		{
			dgv.EndEdit();
			BindingContext[dt].EndCurrentEdit();
			foreach (DataRow dr in dt.Rows)
			{
				if (dr.RowState == DataRowState.Deleted)
				{
					db.Excute("delete from [" + tbName + "] where [id]=@id", new string[] { "@id" }, new object[] { dr["id", DataRowVersion.Original] });
					continue;
				}
				if (dr.RowState != DataRowState.Added && dr.RowState != DataRowState.Modified) continue;
				// 表格末尾的空行（新行）不保存
				if (Array.TrueForAll(dr.ItemArray, v => v == DBNull.Value)) continue;
				List<string> cols = new List<string>();
				List<string> keys = new List<string>();
				List<object> vals = new List<object>();
				foreach (DataColumn dc in dt.Columns)
				{
					if (dc.ColumnName.ToLower() == "id") continue;
					// 新行的空单元格不写，列取其默认值
					if (dr.RowState == DataRowState.Added && dr[dc] == DBNull.Value) continue;
					cols.Add("[" + dc.ColumnName + "]");
					keys.Add("@p" + keys.Count);
					vals.Add(dr[dc]);
				}
				if (dr.RowState == DataRowState.Added)
				{
					db.Excute("insert into [" + tbName + "](" + string.Join(",", cols) + ") values(" + string.Join(",", keys) + ")", keys.ToArray(), vals.ToArray());
				}
				else
				{
					for (int i = 0; i < cols.Count; i++) cols[i] += "=" + keys[i];
					keys.Add("@id");
					vals.Add(dr["id"]);
					db.Excute("update [" + tbName + "] set " + string.Join(",", cols) + " where [id]=@id", keys.ToArray(), vals.ToArray());
				}
			}
		}

		private void btnAddColumn_Click(object sender, EventArgs e)
		{
			string name = txtColumn.Text.Trim();
			if (name.Length == 0) return;
			Save();
			db.Excute("alter table [" + tbName + "] add column [" + name + "] varchar(20)");
			txtColumn.Text = "";
			Fill();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Save();
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
