/*
 * Shows the rows of the PPName table in an editable grid, lets the user add or delete rows, and
 * writes each cell edit straight back to the table. The form's Load event and the refresh button
 * both call Refresh2, which rebinds the grid to a fresh query, hides bookkeeping columns and
 * appends two combo columns that mirror 关联数据 and 数据类型. The isLoading flag mutes CellValueChanged
 * while Refresh2 fills cells, so only edits made afterwards become UPDATE statements. Adding and
 * deleting run SQL through db2 and then call Refresh2 so the grid matches the table.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	partial class AddPProperty : System.Windows.Forms.Form
	{
        /// <summary>
        /// Backing field for db2; stays null until db2 is first read.
        /// </summary>
        private DBMethod mydb;
        /// <summary>
        /// Cache for strArrCombo, filled once per form instance; Refresh2 does not reset it, so
        /// FillDataType rows added later show up only in a new form.
        /// </summary>
        private string[] strarrcombo;
        /// <summary>
        /// Set by Refresh2 while it rebinds and copies values, so dataGridViewMain_CellValueChanged
        /// can tell its own writes from user edits.
        /// </summary>
        bool isLoading = false;
		internal AddPProperty()
		{
			InitializeComponent();
		}
        private void AddPProperty_Load(object sender, EventArgs e)
        {
            Refresh2();
        }
        /// <summary>
        /// Creates the property DBMethod on first use and hands back the same instance on later
        /// reads.
        /// </summary>
        private DBMethod db2
        {
            get
            {
                if (mydb == null)
                {
                    mydb = AllData.getDBMethod(dbnames.property);
                }
                return mydb;
            }
        }
        /// <summary>
        /// Builds the choices for the 选择关联数据 column from FillDataType categories in 排序号 order.
        /// </summary>
        private string[] strArrCombo
        {
            get
            {
                if (strarrcombo == null)
                {
                    DataTable dt = db2.DBTable("select 类别 from [FillDataType] order by 排序号 ASC");
                    // Default when the query returns null or no rows: a list with only the empty
                    // choice.
                    strarrcombo = new string[] { "" };
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // One extra slot so index 0 stays empty and a row can have no associated
                        // data; with 3 categories the array has length 4, and category i goes to
                        // index i + 1.
                        strarrcombo = new string[dt.Rows.Count + 1];
                        strarrcombo[0] = "";
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            strarrcombo[i + 1] = dt.Rows[i][0].ToString();
                        }
                    }
                    if (dt != null)
                    {
                        dt.Dispose();
                    }
                }
                return strarrcombo;
            }
        }
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            Refresh2();
        }
        private void Refresh2()
        {
            // Keeps the first visible row so the scroll position can be put back after rebinding;
            // -1 means no row is shown and becomes 0.
            int wz = dataGridViewMain.FirstDisplayedScrollingRowIndex;
            if (wz == -1)
            {
                wz = 0;
            }
            isLoading = true;
            // Removes the combo columns added by the previous refresh, so a second refresh does
            // not add them twice.
            dataGridViewMain.Columns.Clear();

            string sqlstr = "select * from [PPName] order by 排序号 asc";
            DataTable dt = db2.DBTable(sqlstr);
            dataGridViewMain.DataSource = dt;
            // Each column tweak checks Contains first, so a column missing from PPName is skipped
            // instead of throwing.
            if (dataGridViewMain.Columns.Contains("编号"))
            {
                dataGridViewMain.Columns["编号"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("MDName"))
            {
                dataGridViewMain.Columns["MDName"].ReadOnly = true;
            }
            if (dataGridViewMain.Columns.Contains("上级数据"))
            {
                dataGridViewMain.Columns["上级数据"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("下级数据"))
            {
                dataGridViewMain.Columns["下级数据"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("关联数据"))
            {
                dataGridViewMain.Columns["关联数据"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("UserAdd"))
            {
                dataGridViewMain.Columns["UserAdd"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("数据类型"))
            {
                dataGridViewMain.Columns["数据类型"].Visible = false;
            }
            if (dataGridViewMain.Columns.Contains("排序号"))
            {
                dataGridViewMain.Columns["排序号"].Width = 65;
            }
            if (dataGridViewMain.Columns.Contains("默认值"))
            {
                dataGridViewMain.Columns["默认值"].Width = 65;
            }
            if (dataGridViewMain.Columns.Contains("零件属性"))
            {
                dataGridViewMain.Columns["零件属性"].Width = 70;
            }
            if (dataGridViewMain.Columns.Contains("装配属性"))
            {
                dataGridViewMain.Columns["装配属性"].Width = 70;
            }
            if (dataGridViewMain.Columns.Contains("工程图属性"))
            {
                dataGridViewMain.Columns["工程图属性"].Width = 80;
            }
            if (dataGridViewMain.Columns.Contains("InGeneral"))
            {
                dataGridViewMain.Columns["InGeneral"].HeaderText = "写入自定义中";
            }

            // Unbound column holding a copy of the hidden 关联数据 value; edits to it are written to
            // 关联数据 in dataGridViewMain_CellValueChanged.
            DataGridViewComboBoxColumn cboColum = new DataGridViewComboBoxColumn();
            cboColum.HeaderText = "选择关联数据";
            cboColum.Name = "选择关联数据";
            cboColum.DataSource = strArrCombo;
            dataGridViewMain.Columns.Add(cboColum);


            string[] comboxitem = { "整数", "小数", "文字", "日期", "是或否" };
            DataGridViewComboBoxColumn dtcolom = new DataGridViewComboBoxColumn();
            dtcolom.HeaderText = "指定数据类型";
            dtcolom.Name = "指定数据类型";
            dtcolom.DataSource = comboxitem;
            dataGridViewMain.Columns.Add(dtcolom);

            foreach (DataGridViewColumn dc in dataGridViewMain.Columns)
            {
                dc.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            // Copies stored values into the combo columns while isLoading is still true, so these
            // assignments are not written back to the table.
            foreach (DataGridViewRow dgrow in dataGridViewMain.Rows)
            {
                dgrow.Cells["选择关联数据"].Value = dgrow.Cells["关联数据"].Value;
                dgrow.Cells["指定数据类型"].Value = dgrow.Cells["数据类型"].Value;
            }
            isLoading = false;
            // Scroll position is set only when the grid has rows.
            if (dataGridViewMain.Rows.Count > 0)
            {
                dataGridViewMain.FirstDisplayedScrollingRowIndex = wz;
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The new 排序号 is the last row's 排序号 plus one; rows are ordered ascending, so last row
            // 7 gives 8 and the name 属性8. On an empty grid, or when the value cannot be converted,
            // the number stays 1.
            int addmax = 1;
            if (dataGridViewMain.Rows.Count > 0)
            {
                if (dataGridViewMain.Columns.Contains("排序号"))
                {
                    string paixu = dataGridViewMain.Rows[dataGridViewMain.Rows.Count - 1].Cells["排序号"].Value.ToString();
                    try
                    {
                        addmax = Convert.ToInt32(paixu);
                        addmax++;
                    }
                    catch { }
                }
            }
            string sqlStr = "insert into [PPName]([属性名称],[排序号]) values('属性" + addmax.ToString() + "'," + addmax.ToString() + ")";
            db2.Excute(sqlStr);
            Refresh2();
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Only the first selected row is acted on.
            if (dataGridViewMain.SelectedRows.Count <= 0)
            {
                return;
            }
            DataGridViewRow dr = dataGridViewMain.SelectedRows[0];
            // Rows whose UserAdd is false are refused with a message and nothing is deleted.
            if (dr.Cells["UserAdd"].Value.ToString().ToLower() == "false")
            {
                StringOperate.Alert("这些属性为必须的,无法删除!");
                return;
            }
            string ID = dr.Cells["编号"].Value.ToString();
            string sqlStr = "delete from [PPName] where [编号]=" + ID;
            db2.Excute(sqlStr);
            Refresh2();
        }
        private void dataGridViewMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes made during Refresh2 are ignored.
            if (isLoading == false)
            {
                DataGridViewCell dataGridViewCell = dataGridViewMain.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // A null cell value is written as an empty string.
                string value = "";
                if (dataGridViewCell.Value != null)
                {
                    value = dataGridViewCell.Value.ToString();
                }
                string id = dataGridViewMain.Rows[e.RowIndex].Cells["编号"].Value.ToString();
                string colname = dataGridViewMain.Columns[e.ColumnIndex].Name;
                // The combo columns are not in PPName, so their edits go to the hidden source
                // columns.
                if (colname == "选择关联数据")
                {
                    colname = "关联数据";
                }
                else if (colname == "指定数据类型")
                {
                    colname = "数据类型";
                }
                // Single quotes in the value are doubled so they stay inside the SQL string
                // literal.
                string sqlstr = "update [PPName] set [" + colname + "] = '" + value.Replace("'", "''") + "' where [编号]=" + id;
                // Unquotes True and False so boolean columns get literals; this affects any quoted
                // True or False anywhere in the statement, text values included.
                sqlstr = sqlstr.Replace("'True'", "True").Replace("'False'", "False");
                db2.Excute(sqlstr);

            }
        }
	}
}
