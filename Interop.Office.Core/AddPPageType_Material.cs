/*
 * A Windows Forms dialog that shows one table of the property database in an editable grid and
 * writes changes straight back to it. New rows come from a caller-supplied insert statement,
 * deletes and cell edits are keyed on a hidden index column, and Refresh2 reloads the grid after
 * each change. Refresh2 sets isLoading so the grid's own filling does not trigger write-backs.
 * Three further actions work on the PMaterial table: importing names and densities from a
 * SolidWorks .sldmat XML file, importing comma-separated names from the index_3 table of the gb
 * database, and exporting every row through a text template grouped by 规格. Both database handles
 * are created on first use through db and db2.
 */
namespace Interop.Office.Core{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Text;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using System.Xml;

    class AddPPageType_Material : Form
    {
        /// <summary>
        /// Cached handle for the gb database, filled the first time db is read.
        /// </summary>
        private DBMethod gbDb;
        /// <summary>
        /// Cached handle for the property database, filled the first time db2 is read; every grid
        /// read and write goes through it.
        /// </summary>
        private DBMethod mydb;
        string CurrTBName = "";
        /// <summary>
        /// Empty means Refresh2 adds no order by clause; otherwise it is placed into the SQL as
        /// written, so it must be a valid column expression.
        /// </summary>
        string SortColName = "";
        /// <summary>
        /// Key column for the delete and update statements; Refresh2 also hides it so it cannot be
        /// edited in the grid.
        /// </summary>
        string IndexColName = "";
        /// <summary>
        /// Run verbatim by the new-row button, because the grid itself does not allow user-added
        /// rows.
        /// </summary>
        string InsertSql = "";
        /// <summary>
        /// May be null; names that are not columns of the loaded table are ignored.
        /// </summary>
        string[] HiddenCol;
        /// <summary>
        /// True only while Refresh2 rebinds the grid, so dataGridViewMain_CellValueChanged does not
        /// write the loaded values back to the database.
        /// </summary>
        bool isLoading;

        private IContainer components;
        private DataGridView dataGridViewMain;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolImportMatl;
        private ToolStripSplitButton toolElse;
        private ToolStripMenuItem 导入PerformanceToolStripMenuItem;
        private ToolStripMenuItem 导入MaterialToolStripMenuItem;
        private ToolStripMenuItem 生成材料库文本ToolStripMenuItem;

        /// <summary>
        /// Only stores the settings; nothing is queried until the Load event calls Refresh2.
        /// </summary>
        internal AddPPageType_Material(string tableName,string[] HiddenColumns,string sortColName,string indexColName,string insertSql)
        {
            InitializeComponent();
            CurrTBName = tableName;
            HiddenCol = HiddenColumns;
            SortColName = sortColName;
            IndexColName = indexColName;
            InsertSql = insertSql;
        }
        private DBMethod db
        {
            get
            {
                if (gbDb == null)
                {
                    gbDb = AllData.getDBMethod(dbnames.gb);
                }
                return gbDb;
            }
        }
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

        private void AddPPageType_Load(object sender, EventArgs e)
        {
            Refresh2();
        }
        /// <summary>
        /// Reloads the whole table into the grid and tries to keep the scroll position, since every
        /// edit action calls it afterwards.
        /// </summary>
        private void Refresh2()
        {
            int idx = dataGridViewMain.FirstDisplayedScrollingRowIndex;
            // FirstDisplayedScrollingRowIndex is -1 when no row is shown, so the restore starts
            // from the top.
            if (idx == -1)
            {
                idx = 0;
            }
            isLoading = true;
            dataGridViewMain.Columns.Clear();
            string sql = "select * from ["+CurrTBName+"]";
            if (SortColName != "")
            {
                sql += " order by " + SortColName + " ASC";
            }
            DataTable dt = db2.DBTable(sql);
            dataGridViewMain.DataSource = dt;
            if (HiddenCol != null)
            {
                foreach (string cl in HiddenCol)
                {
                    if (dataGridViewMain.Columns.Contains(cl))
                    {
                        dataGridViewMain.Columns[cl].Visible = false;
                    }
                }
            }
            if (dataGridViewMain.Columns.Contains(IndexColName))
            {
                dataGridViewMain.Columns[IndexColName].Visible = false;
            }
            isLoading = false;
            // The old position is clamped to the new row count: a grid scrolled to row 50 that now
            // holds 30 rows shows row 29. Skipped on an empty grid.
            if (dataGridViewMain.Rows.Count > 0)
            {
                dataGridViewMain.FirstDisplayedScrollingRowIndex = Math.Min(idx, dataGridViewMain.Rows.Count - 1);
            }
        }

        /// <summary>
        /// Errors from the insert are shown, but the grid is reloaded either way.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            try
            {
                db2.Excute(InsertSql);
            }
            catch(Exception ex)
            {
                StringOperate.Alert(ex.Message);
            }
            Refresh2();
        }

        /// <summary>
        /// Deletes only the first selected row. The key value is written into the SQL without
        /// quotes, so the statement as built fits numeric keys.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            if (dataGridViewMain.SelectedRows.Count <= 0)
            {
                return;
            }
            string idx = dataGridViewMain.SelectedRows[0].Cells[IndexColName].Value.ToString();
            string sql = "delete from [" + CurrTBName + "] where ["+IndexColName+"]=" + idx;
            db2.Excute(sql);
            Refresh2();
        }

        private void dataGridViewMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!isLoading)
            {
                DataGridViewCell SelectedCell = dataGridViewMain.Rows[e.RowIndex].Cells[e.ColumnIndex];
                string IndexVal = dataGridViewMain.Rows[e.RowIndex].Cells[IndexColName].Value.ToString();
                string colname = dataGridViewMain.Columns[e.ColumnIndex].Name;
                try
                {
                    string sql = "update [" + CurrTBName + "] set [" + colname + "] = @val where ["+IndexColName+"]=" + IndexVal;
                    db2.Excute(sql, new string[] { "@val" }, new object[] { SelectedCell.Value.ToString() });
                }
                catch (Exception ex)
                {
                    // On failure the grid is not reloaded, so the typed value stays on screen.
                    StringOperate.Alert(ex.Message);
                }
            }
        }
        private void toolImportMatl_Click(object sender, EventArgs e)
        {
            // 导入 SW 自带的典型材料库
            string filename = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "SolidWorks材料文件*.sldmat|*.sldmat|所有文件*.*|*.*";
            openFileDialog.InitialDirectory = AllData.StartUpPath + "\\迈迪材质";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                filename = openFileDialog.FileName;
            }
            else
            {
                return;
            }
            // The existing names are read after this optional clear, so duplicate checks run only
            // against rows that remain.
            if (StringOperate.Alert("要清除现有数据吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                db2.Excute("delete from [PMaterial]");
            }


            DataTable dt1 = db2.DBTable("select distinct [名称] from [PMaterial]");
            ArrayList al = new ArrayList();
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    al.Add(dr[0].ToString());
                }

            }
            // Counters reported at the end: inserted, not inserted, and skipped because the name
            // already exists.
            int success = 0, fail = 0,exsit=0;


            // The walk below follows root, then classification, then material, then
            // physicalproperties, and acts only on DENS elements, taking the name from the
            // enclosing material element.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filename);
            // SolidWorks材料库
            foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
            {
                if (node.Name != "classification")
                {
                    // 不是 classification 结点
                    continue;
                }
                //  枚举 classification 的子结点
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.Name != "material")
                    {
                        // 不是 material 结点
                        continue;
                    }
                    //  枚举 material 的子结点
                    foreach (XmlNode materialChild in child.ChildNodes)
                    {
                        // 找到属性集
                        if (materialChild.Name != "physicalproperties")
                        {
                            continue;
                        }
                        foreach (XmlNode physicalProperties in materialChild.ChildNodes)
                        {
                            // 比较期望的属性
                            if (physicalProperties.Name != "DENS")
                            {
                                continue;
                            }
                            string name = child.Attributes["name"].Value;//名称
                            // Names already in PMaterial before the import are skipped and counted
                            // as existing.
                            if (al.Contains(name))
                            {
                                exsit++;
                                continue;
                            }
                            // The material name also serves as its 规格, which later drives the
                            // grouping in the exported text.
                            string guige = name;
                            double midu = Convert.ToDouble(physicalProperties.Attributes["value"].Value);//密度
                            // The file's density is divided by 1000 before storing, for example
                            // 7850 becomes 7.85.
                            midu = midu / 1000;
                            try
                            {
                                // Counted as success only when Excute returns 1; any other value
                                // counts as a failure.
                                if (db2.Excute("insert into [PMaterial]([名称],[规格],[密度]) values(@name,@guige,@midu)", new string[] { "@name", "@guige", "@midu" }, new object[] { name, guige, midu }) == 1)
                                {
                                    success++;
                                }
                                else
                                {
                                    fail++;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            StringOperate.Alert("成功数量：" + success.ToString() + ",失败数量：" + fail.ToString() + ",已有量：" + exsit.ToString());
            Refresh2();
        }
        /// <summary>
        /// Shared by both menu items; the item's Tag names the index_3 column to read, such as
        /// Performance or Material, defaulting to Performance when Tag is null.
        /// </summary>
        private void toolImportPerformance_Click(object sender, EventArgs e)
        {
            // 导入 PLM 已定义的材料或性能等级
            ToolStripItem tb = (ToolStripItem)sender;
            string cn = "Performance";
            if (tb.Tag != null)
            {
                cn = tb.Tag.ToString();
            }

            DataTable indexDt = db.DBTable("select [" + cn + "] from [index_3]");
            if (indexDt == null || indexDt.Rows.Count == 0)
            {
                return;
            }
            
            ArrayList al = new ArrayList();
            foreach (DataRow dr in indexDt.Rows)
            {
                string per = dr[0].ToString();
                if (per.Length > 0)
                {
                    // Splits on both the ASCII and the full-width comma: "A,B，A" yields A and B
                    // once, in first-seen order, and empty pieces are dropped.
                    string[] pers = per.Split(new char[] { ',', '，' });
                    foreach (string val in pers)
                    {
                        if (val.Length>0&&!al.Contains(val))
                        {
                            al.Add(val);
                        }
                    }
                }
            }
            // With no values, it returns before asking whether to clear the table.
            if (al.Count == 0)
            {
                return;
            }
            if (StringOperate.Alert("要清除现有数据吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                db2.Excute("delete from [PMaterial]");
            }
            DataTable dt = db2.DBTable("select * from [PMaterial]");
            ArrayList cl = new ArrayList();
            if (dt!= null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (!cl.Contains(dr["名称"].ToString()))
                    {
                        cl.Add(dr["名称"].ToString());
                    }
                }

            }
            // Only names not yet present are inserted, with the name used for both 名称 and 规格 and
            // an empty string for 密度; Excute's result is not checked.
            foreach (object obj in al)
            {
                if (!cl.Contains(obj.ToString()))
                {
                    string guige = "";
                    db2.Excute("insert into [PMaterial]([名称],[规格],[密度]) values(@name,@guige,@midu)", new string[] { "@name", "@guige", "@midu" }, new object[] { obj.ToString(), obj.ToString(), guige });
                }
            }
            StringOperate.Alert("导入完成！");
            Refresh2();
        }
        /// <summary>
        /// 将规格材料库文本转为 SW 可读的文本库
        /// </summary>
        private void toolbtnCreate_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofdlg = new OpenFileDialog();
            ofdlg.Filter = "xml(*.xml)|*.xml|all file(*.*)|*.*";
            if (ofdlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string filname = ofdlg.FileName;


            StringOperate sp = new StringOperate();
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            string textTemplate = sp.ReadTextFile(filname, encoding);

            SaveFileDialog savefiledlg = new SaveFileDialog();
            if (savefiledlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var file = System.IO.File.Open(savefiledlg.FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextWriter tw = new StreamWriter(file, Encoding.UTF8);

            // Ordering by 规格 keeps rows with the same 规格 together, so each classification element
            // is opened once and closed when the next one starts.
            DataTable dt = db2.DBTable("select * from [PMaterial] order by [规格] asc,[名称] asc");

            // Pattern whose word 规格 is replaced by the current row's 规格 value to form that group's
            // opening tag.
            string cs = "<classification name=\"规格\">";
            string xiugai = "";
            foreach (DataRow dr in dt.Rows)
            {
                string currcs = dr["规格"].ToString().Trim();//这是分类【各种规格】
                if (currcs.Length == 0)
                {
                    continue;
                }
                string cs2 = cs.Replace("规格", currcs);//当前分类
                // A changed group first closes the previous element, but only when one has been
                // opened.
                if (cs2 != xiugai)
                {
                    if (xiugai.Length > 0)
                    {
                        tw.WriteLine("</classification>");
                    }
                    tw.WriteLine(cs2);
                }
                xiugai = cs2;
                string text = textTemplate;
                // Each [ColumnName] placeholder in the template is replaced by the row's value;
                // columns named id or with an empty name are not substituted.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    string cn = dt.Columns[i].ColumnName;
                    if (cn.Length == 0 || cn == "id")
                    {
                        continue;
                    }
                    string val = dr[cn].ToString().Trim();
                    // Columns from the fourth on are treated as numbers: look-alike characters are
                    // mapped (o, O, D to 0; l, I, ] to 1; F to e), spaces and trailing dots are
                    // removed, so " l2.5O." becomes "12.50", and any value equal to zero becomes
                    // "0".
                    if (i >= 3)
                    {
                        val = val.Replace("o", "0").Replace("l", "1").Replace("O", "0").Replace("D", "0").Replace(" ", "").Replace("F", "e").Replace("I", "1").Replace("]", "1");
                        val = val.TrimEnd(new char[] { '.' });
                        if (val.Length > 0 && Convert.ToDouble(val) == 0)
                        {
                            val = "0";
                        }
                    }
                    text = text.Replace("[" + cn + "]", val);
                }
                tw.WriteLine();
                tw.WriteLine(text);
                tw.WriteLine();
            }
            // The closing tag is written even when no row produced a group.
            tw.WriteLine("           </classification>");
            // The writer is closed before the underlying file stream.
            tw.Close();
            tw.Dispose();
            file.Close();
            file.Dispose();
            StringOperate.Alert("OK");
        }


        /// <summary>
        /// Standard designer disposal of the component container, then the form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid and toolbar; the Performance and Material menu items share one handler
        /// and differ only by Tag, and the grid blocks user-added rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPPageType_Material));
            this.dataGridViewMain = new System.Windows.Forms.DataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolImportMatl = new System.Windows.Forms.ToolStripButton();
            this.toolElse = new System.Windows.Forms.ToolStripSplitButton();
            this.导入PerformanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导入MaterialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.生成材料库文本ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewMain
            // 
            this.dataGridViewMain.AllowUserToAddRows = false;
            this.dataGridViewMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewMain.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridViewMain.Location = new System.Drawing.Point(0, 25);
            this.dataGridViewMain.Name = "dataGridViewMain";
            this.dataGridViewMain.RowTemplate.Height = 23;
            this.dataGridViewMain.Size = new System.Drawing.Size(677, 422);
            this.dataGridViewMain.TabIndex = 1;
            this.dataGridViewMain.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewMain_CellValueChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator1,
            this.toolStripButton2,
            this.toolImportMatl,
            this.toolElse});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(677, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = global::Interop.Office.Core.Properties.Resources.file;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(64, 22);
            this.toolStripButton1.Text = "新建行";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Image = global::Interop.Office.Core.Properties.Resources.delete;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(64, 22);
            this.toolStripButton2.Text = "删除行";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolImportMatl
            // 
            this.toolImportMatl.Image = global::Interop.Office.Core.Properties.Resources.down_16x16;
            this.toolImportMatl.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolImportMatl.Name = "toolImportMatl";
            this.toolImportMatl.Size = new System.Drawing.Size(107, 22);
            this.toolImportMatl.Text = "导入SW材料库";
            this.toolImportMatl.Click += new System.EventHandler(this.toolImportMatl_Click);
            // 
            // toolElse
            // 
            this.toolElse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolElse.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导入PerformanceToolStripMenuItem,
            this.导入MaterialToolStripMenuItem,
            this.生成材料库文本ToolStripMenuItem});
            this.toolElse.Image = ((System.Drawing.Image)(resources.GetObject("toolElse.Image")));
            this.toolElse.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolElse.Name = "toolElse";
            this.toolElse.Size = new System.Drawing.Size(48, 22);
            this.toolElse.Text = "其它";
            // 
            // 导入PerformanceToolStripMenuItem
            // 
            this.导入PerformanceToolStripMenuItem.Name = "导入PerformanceToolStripMenuItem";
            this.导入PerformanceToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.导入PerformanceToolStripMenuItem.Tag = "Performance";
            this.导入PerformanceToolStripMenuItem.Text = "导入Performance";
            this.导入PerformanceToolStripMenuItem.Click += new System.EventHandler(this.toolImportPerformance_Click);
            // 
            // 导入MaterialToolStripMenuItem
            // 
            this.导入MaterialToolStripMenuItem.Name = "导入MaterialToolStripMenuItem";
            this.导入MaterialToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.导入MaterialToolStripMenuItem.Tag = "Material";
            this.导入MaterialToolStripMenuItem.Text = "导入Material";
            this.导入MaterialToolStripMenuItem.Click += new System.EventHandler(this.toolImportPerformance_Click);
            // 
            // 生成材料库文本ToolStripMenuItem
            // 
            this.生成材料库文本ToolStripMenuItem.Name = "生成材料库文本ToolStripMenuItem";
            this.生成材料库文本ToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.生成材料库文本ToolStripMenuItem.Text = "生成材料库文本";
            this.生成材料库文本ToolStripMenuItem.Click += new System.EventHandler(this.toolbtnCreate_Click);
            // 
            // AddPPageType_Material
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 447);
            this.Controls.Add(this.dataGridViewMain);
            this.Controls.Add(this.toolStrip1);
            this.Name = "AddPPageType_Material";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "数据管理";
            this.Load += new System.EventHandler(this.AddPPageType_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
