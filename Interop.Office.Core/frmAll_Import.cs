/*
 * Adds one entry to a three-level catalogue in the database: a category in [index], a subcategory
 * in [index_2] under a category, or a part in [index_3] under a subcategory. The constructor fills
 * the category lists, opens the requested page and locks the tab control to it, so OK acts on that
 * page alone. For a part, OK checks the inputs, inserts the row, opens the chosen model in
 * SolidWorks, saves a template copy and a JPG under PrtdotPath, and exports the model's design
 * table. From that table it builds a dimension table and a data table, shows each one for editing,
 * and then updates the row with the file and table names. bNeedRefresh tells the caller whether
 * the page's work went through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Interop.Office.Core
{
    internal partial class frmAll_Import : Form
    {
        /// <summary>
        /// Database access used for every query, insert and table creation here; it is supplied by
        /// the caller.
        /// </summary>
        private DBMethod db;
        /// <summary>
        /// Reset to false at the start of each OK press and set to true only when the chosen page's
        /// work reaches the end without an early return.
        /// </summary>
        internal bool bNeedRefresh;
        /// <summary>
        /// Root folder for templates and images. Paths are formed by plain concatenation with a
        /// category name, so no separator is inserted between them.
        /// </summary>
        string PrtdotPath = "";
        /// <summary>
        /// ipage picks the page (0 category, 1 subcategory, 2 part). strVal1 and strVal2 preselect
        /// the category and subcategory names on the matching page; page 0 ignores them.
        /// </summary>
        internal frmAll_Import(DBMethod mydb, int ipage, string strVal1, string strVal2,string prtdotpath)
        {
            InitializeComponent();
            // Setting SelectedIndex raises SelectedIndexChanged while Tag is still unset, so the
            // handler does nothing here; once the next line runs, the page is locked.
            tabControl1.SelectedIndex =ipage;
            tabControl1.Tag = ipage;
            db = mydb;
            PrtdotPath = prtdotpath;
            // Every category name goes into both lists, so the subcategory and part pages offer
            // the same choices. A null or empty result leaves both lists empty.
            DataTable dt = db.DBTable("select * from [index]");
            if (dt!=null&&dt.Rows.Count>0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    cmb2TypeNames.Items.Add(dr["Name"].ToString());
                    cmb3TypeNames.Items.Add(dr["Name"].ToString());
                }
            }
            switch (ipage)
            {
                case 1:
                    cmb2TypeNames.Text = strVal1;
                    break;
                case 2:
                    // Setting the category text fires cmb3TypeNames_TextChanged, which reloads the
                    // subcategory list and blanks its text. The subcategory must therefore be set
                    // after it, or it would be wiped.
                    cmb3TypeNames.Text = strVal1;
                    cmb3SubTypeNames.Text = strVal2;
                    break;

            }
        }

        private void frmAll_Add_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Any tab switch is undone by restoring the page stored in Tag, which keeps the user on
        /// the page the caller opened.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(tabControl1.Tag!=null)
            {
                tabControl1.SelectedIndex = Convert.ToInt16(tabControl1.Tag);
            }
        }

        /// <summary>
        /// Runs on each edit or selection in the category box, including the set in the
        /// constructor. The subquery matches the category by name, so an unknown name yields no
        /// rows and an empty list.
        /// </summary>
        private void cmb3TypeNames_TextChanged(object sender, EventArgs e)
        {
            this.cmb3SubTypeNames.Items.Clear();
            this.cmb3SubTypeNames.Text = "";
            DataTable dt = db.DBTable("select * from [index_2] where FatherID=(select ID from [index] where [Name]='" + SqlText(cmb3TypeNames.Text) + "')");
            if(dt!=null&&dt.Rows.Count>0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    cmb3SubTypeNames.Items.Add(dr["Name"].ToString());
                }
            }
        }

        /// <summary>
        /// The chosen path is copied as it is. A name is derived from it only while the name box is
        /// still empty, so a typed name is kept.
        /// </summary>
        private void btn3SelPart_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Title = "请选择模型文件";
            fd.Filter = "SolidWorks Files(*.sldprt;*.prtdot)|*.sldprt;*.prtdot|All files (*.*)|*.*";
            if(fd.ShowDialog()==DialogResult.OK)
            {
                this.txt3PartPath.Text = fd.FileName ;
                if(txt3Name.Text.Length==0)
                {
                    // Takes the text after the last backslash and cuts it at the first dot, e.g.
                    // "D:\lib\M8.bolt.sldprt" gives "M8.bolt.sldprt" and then "M8".
                    string strName = fd.FileName.Substring(fd.FileName.LastIndexOf( '\\') + 1);
                    if(strName.IndexOf('.')!=-1)
                    {
                        strName = strName.Remove(strName.IndexOf('.'));
                    }
                    txt3Name.Text = strName;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Each validation failure below returns with this still false and the dialog open, so
            // the user can correct the input and press OK again.
            bNeedRefresh = false;
            if (tabControl1.SelectedIndex==0)
            {
                string strName = this.txt1TypeName.Text.Trim();
                if (strName.Length == 0)
                {
                    StringOperate.Alert("请输入大类名称后重试!");
                    return;
                }
                // Category names must be unique across the whole table; the check is an exact
                // match on the trimmed name.
                DataTable dt = db.DBTable("select * from [index] where [Name]='" + SqlText(strName) + "'");
                if (dt != null && dt.Rows.Count > 0)
                {
                    StringOperate.Alert("此名称已经存在!请修改新添加类别的名称!");
                    return;
                }
                int newSort = 0;
                try
                {
                    // Sort is one past the current maximum, e.g. 4 gives 5. On an empty table max
                    // returns DBNull, the conversion throws, and the catch leaves newSort at 0; a
                    // maximum beyond Int16 range also ends at 0.
                    newSort = Convert.ToInt16(db.FirstValue("select max(Sort) from [index]")) + 1;
                }
                catch { }
               
               
                // The category name doubles as its TableName. Excute's result is compared with 1,
                // so anything other than one affected row counts as failure.
                if (db.Excute("insert into [index]([Name],[TableName],[Sort]) values('" + SqlText(strName) + "','" + SqlText(strName) + "'," + newSort.ToString () + ")") == 1)
                {

                    // A folder named after the category is made under PrtdotPath; the part page
                    // later saves the template and image into a folder of this name.
                    string tempPath = PrtdotPath + strName;
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    StringOperate.Alert("添加成功!");

                }
                else
                {
                    StringOperate.Alert("添加失败!");
                    return;
                }
            }
            else if (tabControl1.SelectedIndex==1)
            {
                string TypeName = cmb2TypeNames.Text.Trim();
                if (TypeName.Length == 0)
                {
                    StringOperate.Alert("请输入子类的名称后重试");
                    return;
                }
                // The category box can be typed in, so a name that matches no category is refused.
                string strFatherID = Convert.ToString(db.FirstValue("select ID from [index] where [Name]='" + SqlText(TypeName) + "'"));
                if (strFatherID.Length == 0)
                {
                    StringOperate.Alert("此大类不存在!请选择已有的大类!");
                    return;
                }

                string SubTypeName = txt2SubTypeName.Text;
                // A subcategory name is checked for uniqueness only within its parent category, so
                // the same name may exist under different categories.
                DataTable dt = db.DBTable("select * from [index_2] where [Name]='" + SqlText(SubTypeName) + "' and FatherID=" + strFatherID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    StringOperate.Alert("此名称已经存在!请修改新添加类别的名称!");
                    return;
                }
                int newSort=0;
                try
                {
                    // Sort continues from the maximum over all subcategories, not only those of
                    // this parent; empty-table and overflow handling match the category page.
                    newSort = Convert.ToInt16(db.FirstValue("select max(Sort) from [index_2]")) + 1;
                }
                catch { }
                
                if (db.Excute("insert into [index_2](FatherID,[Name],[Sort]) values(" + strFatherID + ",'" + SqlText(SubTypeName) + "'," + newSort.ToString () + ")") == 1)
                {
                    StringOperate.Alert("添加成功!");
                }
                else
                {
                    StringOperate.Alert("添加失败!");
                    return;
                }
            }
            else if (tabControl1.SelectedIndex == 2)
            {
                //输入标准件名称
                string dimenName = this.txt3Name.Text;

                //标准
                string strStand = txt3Stand.Text;
                // Checks run in this order: name, category, subcategory within that category, name
                // unique within the subcategory, then model file present. Nothing is written until
                // all of them pass.
                if (dimenName.Length == 0)
                {
                    StringOperate.Alert("请输入标准件的名称!");
                    return;
                }
                string strDaName = cmb3TypeNames.Text;
                // Convert.ToString turns a null or DBNull result into an empty string, which is
                // how "not found" is detected here and below.
                string strDaID = Convert.ToString(db.FirstValue("select ID from [index] where [Name]='" + SqlText(strDaName) + "'"));
                if (strDaID.Length == 0)
                {
                    StringOperate.Alert("请选择标准件的大类!");
                    return;
                }

                string strZiName = cmb3SubTypeNames.Text;
                // The subcategory is looked up by name and parent ID together, so a subcategory of
                // the same name under another category does not match.
                string strZiID = Convert.ToString(db.FirstValue("select ID from [index_2] where [Name]='" + SqlText(strZiName) + "' and FatherID=" + strDaID));
                if (strZiID.Length == 0)
                {
                    StringOperate.Alert("请选择标准件的子类!");
                    return;
                }

                DataTable dt = db.DBTable("select * from [index_3] where [Name]='" + SqlText(dimenName) + "' and ClassID=" + strZiID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    StringOperate.Alert("此名称已经存在!请修改新添加标准件的名称!");
                    return;
                }
                //基本检查完成
                //零件文件
                System.IO.FileInfo fo = new FileInfo(txt3PartPath.Text);
                if(!fo.Exists)
                {
                    StringOperate.Alert("请指定模型文件!");
                    return ;
                }
                

                // The row starts with only name, standard (GBNumber) and class; the file and table
                // fields are filled by the update at the end.
                if (db.Excute("insert into [index_3](Name,GBNumber,ClassID) values('" + SqlText(dimenName) + "','" + SqlText(strStand) + "'," + strZiID + ")") != 1)
                {
                    StringOperate.Alert("插入标准件失败!请重试!");
                    return;
                }
                
                //获取ID，方便后面update使用
                int partID = Convert.ToInt32(db.FirstValue("select max(ID) from [index_3]"));


                // The new row's ID is taken as the largest ID in [index_3]. Table names join the
                // category name and that ID, e.g. "螺栓" and 17 give "螺栓17" and "螺栓17_Updata".
                string tbName =strDaName+ partID.ToString ();
                string tbUpdataName = tbName + "_Updata";

                //零件文件存放位置，

                string pathPrtDot = strDaName + "\\" + dimenName + ".prtdot";
                // Both paths are relative to PrtdotPath and sit in the category's folder; these
                // relative forms, not full paths, are stored in the row.
                string pathImg = strDaName + "\\" + dimenName + ".jpg";
                

                // OpenDoc returns null if SolidWorks cannot open the file, and the next check
                // stops on that.
                ModelDoc2 part = (ModelDoc2)AllData .iSwApp.OpenDoc(fo  .FullName, (int)swDocumentTypes_e.swDocPART);

                if (part == null)
                {
                    StringOperate.Alert("在SolidWorks中打开零件失败！请重启程序后重新添加！");
                    return;
                }

                // Rebuild, named isometric view and zoom to fit all come before any save, so the
                // JPG saved below shows the whole model from that view.
                part.EditRebuild3();
                part.ShowNamedView2("*等轴测", 7);
                part.SetUserPreferenceToggle((int)swUserPreferenceToggle_e.swViewTransitionAnimation, true);

                part.ViewZoomtofit2();


               
                #region 保存零件到指定
                // An existing template or image of the same name is never overwritten. One tick-count
                // name is used for both instead, and those relative paths are what get stored in
                // FileName and FileNameIMG.
                if (System.IO.File.Exists(PrtdotPath + pathPrtDot) || System.IO.File.Exists(PrtdotPath + pathImg))
                {
                    string strTicks = System.DateTime.Now.Ticks.ToString();
                    pathPrtDot = strDaName + "\\" + strTicks + ".prtdot";
                    pathImg = strDaName + "\\" + strTicks + ".jpg";
                }

                // The folder is created if it is absent, because SaveAs2 writes into it directly.
                string  strPartPathTemp = System.IO.Path.GetDirectoryName(PrtdotPath+pathPrtDot );
                if (!System.IO.Directory.Exists(strPartPathTemp))
                {
                    System.IO.Directory.CreateDirectory(strPartPathTemp);
                }
                // SaveAs2 is called with SaveAsCopy true, so the open document keeps its original
                // path while a .prtdot copy is written.
                part.SaveAs2(PrtdotPath + pathPrtDot, 0, true, true);
                #endregion
                #region 保存图片到指定位置
                string pathImgFull = PrtdotPath + pathImg;


                //临时文件位置
                string tempRoot = System.IO.Path.GetTempPath() + System.DateTime.Now.Ticks.ToString() + ".jpg";
                // The image is written to a unique temp file first and then moved, so the final
                // name is taken only once the save has actually produced a file.
                part.SaveAs2(tempRoot,
                    0, true, true);
                //保存文件到指定的文件夹
                if (System.IO.File.Exists(tempRoot))
                {
                    string strImgPathTemp = System.IO.Path.GetDirectoryName(pathImgFull);
                    if (!System.IO.Directory.Exists(strImgPathTemp))
                    {
                        System.IO.Directory.CreateDirectory(strImgPathTemp);
                    }
                    // File.Move fails if the destination exists; the earlier switch to tick names
                    // keeps pathImgFull free whenever the plain name was already taken.
                    System.IO.File.Move(tempRoot, pathImgFull);
                }

                
                // When no image file exists this step is skipped silently, and the row still
                // records pathImg.
                if (System.IO.File.Exists(pathImgFull))
                {
                    IMGOperate iMG = new IMGOperate();
                    iMG.SmallPic(pathImgFull, 300, 250, 80);

                }


                #endregion
                #region 生成尺寸列表和数据列表


                // Temp file for the exported design table, named by ticks so that repeated imports
                // don't collide.
                string TBPath = System.IO.Path.GetTempPath() + System.DateTime.Now.Ticks.ToString() + PSetUp.ExcelExtension;
                DataTable dtTable=null ;
                //excel数据对象
                try
                {
                    // A part with no design table leaves dtTable null, and both tables below are
                    // then created empty for manual entry. Any exception in this block shows the
                    // manual-entry alert, and dtTable keeps whatever was assigned before the
                    // throw.
                    DesignTable dt3 = (DesignTable)part.GetDesignTable();

                    if (dt3 != null)
                    {
                        dt3.Attach();
                        dt3.SaveAsExcelFile(TBPath);
                        dt3.Detach();
                        ExcelOperate excel = new ExcelOperate();
                        dtTable = excel.GetTableFromExcel(TBPath, 1);

                        if (dtTable != null)
                        {
                            // Row 0 is dropped when it looks like a title line rather than
                            // headers: several columns, a filled first cell and a blank second
                            // cell, e.g. A1 "Design Table for: Part1" with B1 empty. After this,
                            // row 0 is the header row and later rows are configurations, which
                            // both table builders rely on.
                            if (dtTable.Columns.Count > 1)
                            {
                                if (dtTable.Rows[0][0].ToString().Length > 0 &&
                            dtTable.Rows[0][1].ToString().Trim().Length == 0)
                                {
                                    dtTable.Rows.RemoveAt(0);
                                }

                            }
                            else if (dtTable.Rows[0][0].ToString().Length > 0)
                            {
                                // With a single column, row 0 is dropped whenever its cell is
                                // non-empty.
                                dtTable.Rows.RemoveAt(0);
                            }
                        }
                    }
                }
                catch (Exception) { StringOperate.Alert("自动读取配置信息表出错，需要手工输入每个尺寸的名称以及规格！"); }
                //取得参数列表及属性-
                createDimTable(tbUpdataName, dtTable);
                // The dimension table is shown modally for editing. createDataTable reads it only
                // after this dialog closes, so its columns follow the 属性值 entries as they stand
                // then.
                DisplayTable dis3 = new DisplayTable(tbUpdataName, db, "");
                dis3.Title = "请输入尺寸列表";
                //属性
                dis3.bCanEditColumn = false;
                dis3.htColumnNames = new Hashtable();
                dis3.htColumnNames.Add("属性", "尺寸名称");
                dis3.htColumnNames.Add("属性值", "尺寸值对应列名称");
                dis3.htColumnNames.Add("压缩", "是否压缩");
                dis3.htColumnNames.Add("表格", "标记信息");
                dis3.htColumnNames.Add("id", "");
                dis3.ShowDialog();


                //插库 数据列表
                createDataTable(tbName, tbUpdataName, dtTable);
                // A second modal dialog, over the data table filled from the design table's
                // configuration rows.
                DisplayTable dis = new DisplayTable(tbName, db, "");
                dis.Title = "请输入数据列表!";
                dis.htColumnNames = new Hashtable();
                dis.htColumnNames.Add("id", "");
                dis.htColumnNames.Add("Style", "规格列表");
                dis.htColumnNames.Add("description", "描述");
                dis.htColumnNames.Add("weight", "单重");
                dis.htColumnNames.Add("Display", "是否显示");
                dis.ShowDialog();

                #endregion

                // Keys and values pair by position. TableName stores the data table's name and
                // ClassName the subcategory name.
                string[] keys = { "@TableName", "@ClassName", "@FileName", "@FileNameIMG", "@ID" };
                object[] objs = {tbName,strZiName,pathPrtDot, pathImg,partID};


                if (db.Excute("update [index_3] set TableName=@TableName,ClassName=@ClassName,FileName=@FileName,FileNameIMG=@FileNameIMG where [ID]=@ID", keys, objs) == 1)
                {
                    StringOperate.Alert("添加标准件成功!");
                }
                else
                {
                    StringOperate.Alert("添加标准件失败!");
                }

                // Because SaveAs2 saved a copy, GetPathName still gives the opened model's path,
                // and that is the document closed; errors here are ignored.
                try { AllData.iSwApp.CloseDoc(part.GetPathName()); }
                catch{ }
            }
            // Reached only when no early return happened on the selected page.
            bNeedRefresh = true;
            this.Close();
        }


        /// <summary>
        /// 建立尺寸属性表，并写入尺寸名称与对应列名称
        /// </summary>
        /// <param name="tbDimenName">尺寸属性表名称</param>
        /// <param name="dt">配置信息表</param>
        /// <returns>尺寸名称与列名称对照表</returns>
        private Hashtable createDimTable(string tbDimenName,DataTable dt)
        {
            //建立尺寸属性表
            string strSql= "Create Table [" + tbDimenName + "]" +
                        "([属性] varchar(50) not null ,[属性值] varchar(20),[压缩] bit null,[表格] int not null default 0,"+
                        "[id] autoincrement(1) , constraint [id] primary key([id]) )";
            // The table is created before the null check, so a part without a design table still
            // gets an empty dimension table to fill by hand. Its columns run 属性, 属性值, 压缩, 表格, id,
            // and createDataTable reads the first two by index, so this order must hold.
            db.Excute(strSql);
            //如果数据表为空，将返回null
            if (dt == null)
                return null;

            Hashtable ht = new Hashtable();

            // Column 0 holds configuration names, so headers start at column 1; each header is
            // read from row 0.
            for (int i = 1; i < dt.Columns.Count; i++)
            {
                string key = dt.Rows[0][i].ToString();
                string val = key;
                // Only headers with '@' after the first character and not starting with "$" become
                // entries, e.g. "D1@草图1" gives "D1". Removing from the first '@' leaves no '@', so
                // the body runs at most once per header.
                while (val.IndexOf('@') > 0 && !(val.StartsWith("$")))
                {
                    val = val.Remove(val.IndexOf('@'));
                    // On a clash, the digits and dots after '@' are appended: "D1@草图2" gives "2",
                    // so the value becomes "D1_2". Further clashes append "_2", giving "D1_2_2".
                    if (ht.ContainsValue(val))
                    {
                        string strTemp = key.Substring(key.IndexOf('@') + 1);
                        strTemp = Regex.Replace(strTemp, @"[^\d.\d]", "");
                        val = val + "_" + strTemp;
                        while (ht.ContainsValue(val))
                        {
                            val += "_2";
                        }
                    }
                    // The header-to-column pair goes into the map and is also inserted as a row of
                    // the dimension table.
                    ht.Add(key, val);
                    //插入尺寸属性表
                    db.Excute("insert into [" + tbDimenName + "](属性,属性值) values('" + SqlText(key) + "','" + SqlText(val) + "')");
                }

            }

            return ht;
        }

        /// <summary>
        /// 建立数据列表并写入配置信息
        /// </summary>
        /// <param name="tbName">数据表名称</param>
        /// <param name="dimTbName">尺寸属性表名称</param>
        /// <param name="dt">配置信息表</param>
        /// <returns></returns>
        private int createDataTable(string tbName,string dimTbName, DataTable dt)
        {
            
            // Style comes first and holds the configuration names.
            string strSql = "Create Table [" + tbName + "] ([Style] nvarchar(100) not null ,";
            ArrayList defineClumn = new ArrayList();
            // Reserved names are compared in lower case, so a 属性值 such as "Weight" or "ID" gets no
            // column of its own. Each added name is recorded too, so duplicate 属性值 entries give a
            // single column.
            defineClumn.Add("style");
            defineClumn.Add("description");
            defineClumn.Add("weight");
            defineClumn.Add("display");
            defineClumn.Add("id");
            DataTable tempDt = db.DBTable("select * from [" + dimTbName + "]");
            foreach(DataRow  dr in tempDt.Rows)
            {
                string key = dr[1].ToString();
                if (key.Length > 0 && !defineClumn.Contains(key.ToLower()))
                {
                    // Each dimension column is varchar(20), so dimension values are stored as
                    // text.
                    strSql += "[" + key + "] varchar(20),";
                    defineClumn.Add(key.ToLower());
                }
            }


            strSql += "[id] autoincrement(10) , [description] nvarchar(100) , [weight] real " +
                        ",[Display] bit null default 1,"+
                        "constraint [id] primary key([id]) )";

            // When there is no design table, the result of the table creation is what gets
            // returned.
            int result = db.Excute(strSql);
            //如果数据表为空，直接返回建表结果
            if (dt == null)
                return result;
             

            string insertSql = "insert into [" + tbName + "]([Style],[display]";
            string insertSqlVal = " values(@Style,@display";

            // keys and objs share one layout: slot 0 Style, slot 1 display, and slot i+1 for
            // design-table column i. For example, three columns give four slots.
            string[] keys= new string [dt.Columns .Count +1];
            keys[0]="@Style";
            keys[1]="@display";
            for (int i = 1; i < dt.Columns.Count; i++)
            {
                string head = dt.Rows[0][i].ToString(), key = null;
                //查找转换值
                foreach (DataRow dr in tempDt.Rows)
                {
                    // Maps a design-table header to the column name chosen in the dimension table.
                    // A header with no match (e.g. "$颜色"), or whose 属性值 was left empty, has no
                    // column, so it is left out, and its value with it: its keys slot stays null, and
                    // System.Data.SQLite binds a parameter the SQL doesn't name to nothing.
                    if (dr[0].ToString() == head)
                    {
                        key = dr[1].ToString();
                        break;
                    } 
                }
                if (string.IsNullOrEmpty(key)) continue;
                insertSql += ",[" + key + "]";
                insertSqlVal += ",@" + key;
                keys[i+1] = "@" + key;
            }


            string insertFinalSql = insertSql + ")" + insertSqlVal + ")";

            // Row 0 holds headers, so data starts at row 1, with one insert per configuration;
            // display is always 1.
            for (int j = 1; j < dt.Rows.Count; j++)
            {

                object[] objs = new object[dt.Columns.Count + 1];
                // The configuration name passes through TrimSqlChar before it becomes Style.
                objs[0] = TrimSqlChar (dt.Rows[j][0].ToString());
                objs[1] = 1;
                for (int k = 1; k < dt.Columns.Count; k++)
                {
                    objs[k + 1] = dt.Rows[j][k];
                }
                db.Excute(insertFinalSql,keys,objs );
            }
            // Returns 1 whatever the individual inserts returned.
            return 1;
        }
        /// <summary>
        /// 过滤掉非数据表以外的文字
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private string TrimSqlChar(string sql)
        {
            // For example, "M8*30 (A)" becomes "M8x30A". Parentheses and spaces are removed and *
            // becomes x; < > = ' turn into full-width forms, @ becomes _, and - $ # are dropped.
            sql = sql.Replace("(", "").Replace(")", "").Replace("*", "x")
                .Replace(">","》").Replace("<","《").Replace("=","＝").Replace  ("'", "’")
                .Replace ("@", "_").Replace  ("-", "").Replace  (" ", "").Replace   ("$", "")
                .Replace("#","");
            return sql;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubling single quotes keeps a name like "O'Ring" inside its quoted literal as
            // "O''Ring"; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

    }
}
