using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Galrarix;
using Interop.Office.Core;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace Toolset.Tests
{
    /// <summary>The toolset's forms on fresh databases (made from Data\*.sql) and the SolidWorks stand-in.</summary>
    public class ToolsetTests
    {
        public ToolsetTests()
        {
            foreach (string db in Directory.GetFiles(Path.Combine(AllData.StartUpPath, "Data"), "*.db"))
                File.Delete(db);
        }

        [Fact]
        public void AddPPage_WritesTheEditedPropertiesIntoTheActiveDocument()
        {
            SldWorksClass sw = new SldWorksClass();
            ModelDoc2 doc = (ModelDoc2)sw.NewPart();
            SolidWorksSession.iSwApp = sw;
            AddPPage form = new AddPPage(true);
            form.Show();
            form.Controls.Find("名称", true)[0].Text = "法兰";
            form.Controls.Find("代号", true)[0].Text = "FL-01";
            form.Controls.Find("材料", true)[0].Text = "Q235";
            ((Button)form.Controls.Find("button1", true)[0]).PerformClick();

            CustomPropertyManager cfg = doc.Extension.get_CustomPropertyManager("Default");
            Assert.Equal("法兰", Value(cfg, "名称"));
            Assert.Equal("1", Value(cfg, "数量"));
            // 材料 is set on the part and its property keeps the link to it.
            Assert.Equal("Q235", ((PartDoc)doc).GetMaterialPropertyName2("Default", out string db));
            Assert.Equal("\"SW-Material@@Default@Part1.SLDPRT\"", Value(cfg, "材料"));
            // 日期 is a document-level property; left empty, it gets the date of today.
            Assert.StartsWith(DateTime.Now.ToString().Substring(0, 8), Value(doc.Extension.get_CustomPropertyManager(""), "日期"));
            // The unsaved "Part1" is named by the style "代号 名称".
            Assert.Equal("FL-01 法兰", doc.GetTitle());
        }

        [Fact]
        public void AddPPage_CopiesTheReferencedPartsPropertiesIntoTheDrawing()
        {
            string dir = Path.Combine(Path.GetTempPath(), "drw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "p.sldprt"), "type\t1\nconfig\tA\nprop\tA\t材料\t30\tQ235\nprop\t\t设计\t30\t张\n");
            File.WriteAllText(Path.Combine(dir, "d.slddrw"), "type\t3\nconfig\tSheet\nview\tp.sldprt\tA\n");
            SldWorksClass sw = new SldWorksClass();
            ModelDoc2 drawing = (ModelDoc2)sw.OpenDoc(Path.Combine(dir, "d.slddrw"), 3);
            SolidWorksSession.iSwApp = sw;
            AddPPage form = new AddPPage(true);
            form.Show();
            typeof(AddPPage).GetMethod("lblReadRefPPt_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
            Directory.Delete(dir, true);

            CustomPropertyManager props = drawing.Extension.get_CustomPropertyManager("");
            Assert.Equal("Q235", Value(props, "材料"));
            Assert.Equal("张", Value(props, "设计"));
        }

        [Fact]
        public void AddPProperty_AddsARowAndSavesEachEdit()
        {
            AddPProperty form = new AddPProperty();
            form.Show();
            ToolStrip bar = (ToolStrip)form.Controls.Find("toolStrip1", true)[0];
            DataGridView grid = (DataGridView)form.Controls.Find("dataGridViewMain", true)[0];
            // Mono's grid fails to clear its columns (Refresh2) while it has a current cell.
            grid.CurrentCell = null;
            bar.Items["toolStripButton1"].PerformClick();
            DataGridViewRow row = grid.Rows[grid.Rows.Count - 1];
            row.Cells["属性名称"].Value = "重量";
            row.Cells["零件属性"].Value = true;
            row.Cells["指定数据类型"].Value = "小数";
            form.Close();

            DataRow dr = AllData.getDBMethod(dbnames.property).DBTable("select * from [PPName] where [排序号]=8").Rows[0];
            Assert.Equal("重量", dr["属性名称"]);
            Assert.Equal(true, dr["零件属性"]);
            Assert.Equal("小数", dr["数据类型"]);
        }

        [Fact]
        public void AddPProperty_DeletesOnlyUserAddedRows()
        {
            AddPProperty form = new AddPProperty();
            form.Show();
            ToolStrip bar = (ToolStrip)form.Controls.Find("toolStrip1", true)[0];
            DataGridView grid = (DataGridView)form.Controls.Find("dataGridViewMain", true)[0];
            grid.CurrentCell = null;
            bar.Items["toolStripButton1"].PerformClick();
            grid.Rows[0].Selected = true;
            Answering(() => bar.Items["toolStripButton2"].PerformClick());
            grid.CurrentCell = null;
            grid.ClearSelection();
            grid.Rows[grid.Rows.Count - 1].Selected = true;
            bar.Items["toolStripButton2"].PerformClick();
            form.Close();

            // Only the added row went: 7 rows are left, none of them added by the user.
            Assert.Equal("7/0", AllData.getDBMethod(dbnames.property).FirstValue("select count(*)||'/'||sum([UserAdd]) from [PPName]"));
        }

        [Fact]
        public void frmAll_Import_AddsACategoryAndAStandardPart()
        {
            DBMethod gb = AllData.getDBMethod(dbnames.gb);
            string lib = Path.Combine(Path.GetTempPath(), "partlib-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            string model = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sldprt");
            File.WriteAllText(model, "type\t1\nconfig\tDefault\n");
            SolidWorksSession.iSwApp = new SldWorksClass();
            try
            {
                frmAll_Import add = new frmAll_Import(gb, 0, "", "", lib);
                add.Show();
                add.Controls.Find("txt1TypeName", true)[0].Text = "螺母";
                Answering(() => ((Button)add.Controls.Find("btnOK", true)[0]).PerformClick());
                Assert.Equal(2, gb.FirstValue("select [Sort] from [index] where [Name]='螺母'"));
                Assert.True(Directory.Exists(lib + "螺母"));

                frmAll_Import part = new frmAll_Import(gb, 2, "螺栓", "六角头螺栓", lib);
                part.Show();
                part.Controls.Find("txt3Name", true)[0].Text = "M8";
                part.Controls.Find("txt3Stand", true)[0].Text = "GB/T 5782";
                part.Controls.Find("txt3PartPath", true)[0].Text = model;
                // In the dimension list a row is typed with only its two names, its 标记信息 (表格) left empty.
                Answering(() => ((Button)part.Controls.Find("btnOK", true)[0]).PerformClick(), f =>
                {
                    if (f.Text != "请输入尺寸列表") return false;
                    DataGridView grid = (DataGridView)f.Controls[0];
                    Type(grid, "属性", "D1");
                    Type(grid, "属性值", "d");
                    ((Button)f.Controls[1].Controls[2]).PerformClick(); // 确定
                    return true;
                });
                Assert.Equal("D1 d 0", gb.FirstValue("select [属性]||' '||[属性值]||' '||[表格] from [螺栓1_Updata]"));
                DataRow dr = gb.DBTable("select * from [index_3]").Rows[0];
                Assert.Equal("M8 GB/T 5782 1 螺栓1 六角头螺栓", dr["Name"] + " " + dr["GBNumber"] + " " + dr["ClassID"] + " " + dr["TableName"] + " " + dr["ClassName"]);
                Assert.True(File.Exists(lib + dr["FileName"]));
                Assert.True(File.Exists(lib + dr["FileNameIMG"]));
                Assert.True(part.bNeedRefresh);

                // An M8 in a second subcategory of 螺栓 gets its own template and image, named alike.
                gb.Excute("insert into [index_2](FatherID,[Name]) values(1,'内六角螺栓')");
                frmAll_Import second = new frmAll_Import(gb, 2, "螺栓", "内六角螺栓", lib);
                second.Show();
                second.Controls.Find("txt3Name", true)[0].Text = "M8";
                second.Controls.Find("txt3PartPath", true)[0].Text = model;
                Answering(() => ((Button)second.Controls.Find("btnOK", true)[0]).PerformClick());
                dr = gb.DBTable("select * from [index_3] where [ID]=2").Rows[0];
                Assert.Equal(Path.ChangeExtension(dr["FileName"].ToString(), ".jpg"), dr["FileNameIMG"]);
                Assert.True(File.Exists(lib + dr["FileName"]) && File.Exists(lib + dr["FileNameIMG"]) && File.Exists(lib + "螺栓\\M8.jpg"));

                // OK with a category or subcategory that isn't there (typed, or left empty) alerts and returns, adding nothing.
                foreach (object[] c in new[] { new object[] { 1, "螺钉" }, new object[] { 2, "" }, new object[] { 2, "螺栓" } })
                {
                    frmAll_Import none = new frmAll_Import(gb, (int)c[0], (string)c[1], "", lib);
                    none.Show();
                    none.Controls.Find("txt2SubTypeName", true)[0].Text = none.Controls.Find("txt3Name", true)[0].Text = "M10";
                    Answering(() => ((Button)none.Controls.Find("btnOK", true)[0]).PerformClick());
                    Assert.False(none.bNeedRefresh);
                    none.Close();
                }

                // A design table's property columns ($颜色, and 备注 with no '@') have no dimension row, so they are
                // left out of each configuration's row.
                DataTable design = new DataTable();
                for (int i = 0; i < 4; i++) design.Columns.Add();
                design.Rows.Add("", "$颜色", "D1@Sketch1", "备注");
                design.Rows.Add("M10", "黑", "10", "x");
                typeof(frmAll_Import).GetMethod("createDimTable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(part, new object[] { "T_Updata", design });
                typeof(frmAll_Import).GetMethod("createDataTable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(part, new object[] { "T", "T_Updata", design });
                Assert.Equal("M10 10", gb.FirstValue("select [Style]||' '||[D1] from [T]"));
            }
            finally
            {
                Directory.Delete(lib, true);
                File.Delete(model);
            }
        }

        [Fact]
        public void TheExampleHost_OpensEachToolByCode()
        {
            string dir = Path.GetFullPath(Path.Combine(AllData.StartUpPath, "..", "..", "..", "Interop.Office.Core.Example", "bin", "Debug"));
            ProcessStartInfo psi = new ProcessStartInfo("mono", "Interop.Office.Core.Example.exe -list 101 103 104 105");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // 017 names the toolset with '\'.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal("添加属性\n添加新项\n添加新项\n添加新项\n", output);
            }
        }

        private static string Value(CustomPropertyManager props, string name)
        {
            props.Get2(name, out string value, out string resolved);
            return value;
        }

        /// <summary>Types a value into the current row (at first the new row), as a user would.</summary>
        private static void Type(DataGridView grid, string column, string value)
        {
            grid.CurrentCell = grid.Rows[grid.CurrentCell == null ? grid.NewRowIndex : grid.CurrentCell.RowIndex].Cells[column];
            grid.BeginEdit(true);
            grid.EditingControl.Text = value;
            grid.EndEdit();
        }

        /// <summary>Runs the action, closing every dialog (message boxes too) it opens, as a user would, but for
        /// those that answer (if given) takes on.</summary>
        private static void Answering(Action action, Func<Form, bool> answer = null)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f.Modal)
                        {
                            if (answer == null || !answer(f)) f.Close();
                            break;
                        }
                    }
                };
                timer.Start();
                action();
            }
        }
    }
}
