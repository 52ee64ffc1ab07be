/*
 * Builds a property-entry form for the active SolidWorks document from a database table of
 * property definitions. CreateControls adds one label and combo box to panel2 for each definition,
 * keeps the OnePPt in the box's Tag and in arPPTs, and fills the box from the model's custom
 * properties, a configured default or a saved last value. The OK button writes changed values back
 * to the configuration-specific or file-level property manager, may retitle an unsaved document,
 * then closes through button2_Click. When not the EXE version, the constructor also calls
 * CreateControls, and closing reopens the hosting SplitContainer's first panel.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Collections.Generic;

namespace Interop.Office.Core
{
	public class AddPPage : System.Windows.Forms.Form
	{
		/// <summary>
		/// Cached database handle, created on first use by db2.
		/// </summary>
		private DBMethod mydb;
		/// <summary>
		/// True while CreateControls fills the boxes, so combox_LostFocus ignores focus changes
		/// during setup.
		/// </summary>
		private bool bAtLoading;
		/// <summary>
		/// One material-tree popup shared by every material box, created on the first click and
		/// saved when the form closes.
		/// </summary>
		MaterialTree mtree;
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.LinkLabel lblDataMgr;
		private System.Windows.Forms.LinkLabel lblPPTmgr;
		private System.Windows.Forms.LinkLabel lblReadRefPPt;
		/// <summary>
		/// False when the form is hosted inside a SplitContainer; button2_Click then restores that
		/// container before closing.
		/// </summary>
		bool isEXEVersion = true;
		/// <summary>
		/// Every OnePPt created by CreateControls, in database order; handlers find each one's box
		/// through panel2.Controls[pName], because each combo's Name is set to pName.
		/// </summary>
		System.Collections.ArrayList arPPTs = new ArrayList();
		/// <summary>
		/// File name without folder or extension, computed once by FillCurrentFileName and reused
		/// for later boxes.
		/// </summary>
		string CurrentFileName = "";
		public AddPPage(bool bIsExeVersion)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			isEXEVersion = bIsExeVersion;
			if(!isEXEVersion)
			{
				CreateControls();
			}
		}

		/// <summary>
		/// Lazy accessor, so the database is opened only when a query runs.
		/// </summary>
		DBMethod db2
        {
			get
			{
				if(mydb == null)
				{
					mydb = AllData.getDBMethod(dbnames.property);
				}
				return mydb;
				
			}
		}
		private void AddPPage_Load(object sender, System.EventArgs e)
		{
			CreateControls();
			// Saved size is clamped on load; for example a saved width of 700 becomes 600, and 100
			// becomes 150.
			this.Width = Math.Min(600,Math.Max(150, Interop.Office.Core.Properties.Settings.Default.addPPage_width)) ;
			this.Height =Math.Min(1600,Math.Max(150, Interop.Office.Core.Properties.Settings.Default.addPPage_height)) ;
		}

		private void lblPPTmgr_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			AddPProperty ppty = new AddPProperty();
			ppty.Show();
		}

		private void lblDataMgr_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			AddPPageType ppt = new AddPPageType();
			ppt.Show();
		}

		/// <summary>
		/// Shown only for drawings; copies the custom properties of the model behind the first view
		/// that references one into the drawing's file-level properties, then closes the form.
		/// </summary>
		private void lblReadRefPPt_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (AllData.iSwApp == null) return;
			if (AllData.iSwApp.ActiveDoc == null) return;
			SolidWorks.Interop.sldworks.ModelDoc2 swModel;

			swModel = (ModelDoc2)AllData.iSwApp.ActiveDoc;
			if (swModel.GetType() != 3) return; //不是工程图则退出
			SolidWorks.Interop.sldworks.DrawingDoc drawDoc = (DrawingDoc)swModel;
			SolidWorks.Interop.sldworks.View v;
			v = (SolidWorks.Interop.sldworks.View) drawDoc.GetFirstView();
			// Views with no referenced model are skipped; if none references one, the method ends
			// without changes.
			while (v!=null&& v.GetReferencedModelName() == "")
				v = (SolidWorks.Interop.sldworks.View) v.GetNextView();
			if (v == null) return;
			string refConfig = v.ReferencedConfiguration;
			ModelDoc2 refDoc = v.ReferencedDocument;
			// A referenced model that is not loaded is opened by path with the part document type.
			if (refDoc == null) refDoc = (ModelDoc2)AllData.iSwApp.OpenDoc(v.GetReferencedModelName(), (int)swDocumentTypes_e.swDocPART);
			
			SolidWorksMethod swMethod = new SolidWorksMethod();
			// Empty configuration name selects the drawing's file-level property manager.
			CustomPropertyManager cpm = swModel.Extension.get_CustomPropertyManager("");
			System.Collections.ArrayList cpmNames = new ArrayList();
			string[] arrS = (string[])cpm.GetNames();
			if (arrS != null && arrS.Length > 0) cpmNames.AddRange(arrS);
			List<OneSldPPt> l = swMethod.GetAllCustomPropertyInfo(refDoc, null, true, true, null);
			if (l != null)
			{
				foreach (OneSldPPt o in l)
				{
					// Empty date values are given the current time before they are written.
					if (o.iType == ((int)swCustomInfoType_e.swCustomInfoDate) && o.solValue.ToString().Length == 0)
					{
						o.solValue = DateTime.Now.ToString();
					}
					// Names the drawing already has are overwritten with Set; new names are added
					// with the source property's type.
					if (cpmNames.Contains(o.name))
						cpm.Set(o.name, o.solValue);
					else cpm.Add2(o.name, o.iType, o.solValue);
				}
			}
			// The link is disabled so the copy runs once, then the form closes as Cancel does.
			lblReadRefPPt.Enabled = false;
			button2_Click(null, null);
		}


		//零件属性编辑代码管理按钮
		private void btn2ImportCode_Click(object sender, System.EventArgs e)
		{
			Point p = ((Button)sender).PointToScreen(new Point(1, 1));
			// The import dialog opens at the clicked button's screen position.
			AddCodeByImport frm = new AddCodeByImport(p.X, p.Y);
			frm.ShowDialog();
		}

		//零件属性编辑代码管理按钮
		private void btnWriteCode_Click(object sender, System.EventArgs e)
		{
			// The button's Tag holds its combo box; the code dialog starts with the box's text and
			// replaces it only when closed with OK.
			Button btn = (Button)sender;
			Point p = btn.PointToScreen(new Point(1, 1));
			ComboBox cmb = (ComboBox)btn.Tag;
			string 		editStr=cmb.Text;
			AddCode add=new AddCode(p.X,p.Y,editStr);
			if (add.ShowDialog() == DialogResult.OK)
			{
				cmb.Text = add.Backcode;
			}
			add.Dispose();
		}

		private void CreateControls()
		{
			if (AllData.iSwApp == null) return;
			if (AllData.iSwApp.ActiveDoc == null) return;
			SolidWorks.Interop.sldworks.ModelDoc2 swModel;

			swModel = (ModelDoc2)AllData.iSwApp.ActiveDoc;
			// Column name chosen by document type; it filters the PPName query and picks the
			// extension appended to the title for link expressions. Types other than assembly and
			// drawing keep the part column.
			string partProperties = "零件属性";

			switch (swModel.GetType())
			{
				case (int)(swDocumentTypes_e.swDocASSEMBLY): { partProperties = "装配属性"; break;}
				case (int)(swDocumentTypes_e.swDocDRAWING):
					{ 
						partProperties = "工程图属性";
						// For drawings the read-reference link replaces the data-management link
						// at nearly the same spot.
						lblReadRefPPt.Visible = true;
						lblDataMgr.Visible = false;
						break;
					}
				default:break;
			}
		
			cfgInfo cInfo=new cfgInfo();


			string cfgName = "";
			Configuration swConfig;
			swConfig = (Configuration)swModel.ConfigurationManager.ActiveConfiguration;
			if (swConfig != null ) cfgName = swConfig.Name;
			// cpm1 is the active configuration's manager and cpm the file-level one; with no
			// active configuration both use the empty name.
			SolidWorks.Interop.sldworks.CustomPropertyManager cpm1 = swModel.Extension.get_CustomPropertyManager(cfgName);
			SolidWorks.Interop.sldworks.CustomPropertyManager cpm = swModel.Extension.get_CustomPropertyManager("");
			string[] arrS = (string[])cpm1.GetNames();
			string[] arrG = (string[])cpm.GetNames();
			System.Collections.ArrayList arNames = new ArrayList();
			System.Collections.ArrayList arNamesG = new ArrayList();
			if (arrS != null && arrS.Length > 0) arNames.AddRange(arrS);
			if (arrG != null && arrG.Length > 0) arNamesG.AddRange(arrG);
			// Only definitions enabled for this document type are loaded, in sort order; with no
			// rows the panel stays empty.
			DataTable dt = db2.DBTable("select * from [PPName] where " + partProperties + "=true order by [排序号] ASC");
			if (dt == null || dt.Rows.Count == 0) return;
			bAtLoading = true;
			// Layout cursor: each row moves it down 15 pixels for the label, then by the combo's
			// height.
			Point po = new Point(6, 4);
			foreach (DataRow dr in dt.Rows)
			{
				OnePPt oppt = new OnePPt(dr);
				arPPTs.Add(oppt);
				// bHas checks the file-level names for general properties and the configuration
				// names otherwise.
				if (oppt.bGeneralPPT)
					oppt.bHas = arNamesG.Contains(oppt.pName);
				else
					oppt.bHas = arNames.Contains(oppt.pName);
				// The secondary name is looked up in both lists only when the primary is missing;
				// bHas2 only decides which name the value is read from, and saving still writes
				// under pName.
				if (!oppt.bHas && oppt.pName2.Length > 0)	//已经有一级属性了，就不再设置二级属性
				{
					if (arNamesG.Contains(oppt.pName2) || arNames.Contains(oppt.pName2))
						oppt.bHas2 = true;
				}
				Label lbl = new Label();
				lbl.AutoSize = true;
				lbl.Text = oppt.pName;
				this.panel2.Controls.Add(lbl);
				// The combo sits right of the label and 4 pixels higher, so both share one row.
				po.Y += 15;
				lbl.Location = po;
				lbl.SendToBack();
				if(oppt.bHas)
				{
					lbl.ForeColor = Color.Blue;
				}


				ComboBox combox = new ComboBox();
				combox.Name = oppt.pName;
				// Width fills the rest of the panel, and the anchors stretch it when the form is
				// resized.
				combox.Size =new Size(this.panel2.Width-lbl.PreferredWidth-20,21);
                combox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
				this.panel2.Controls.Add(combox);
				Point p = new Point(po.X + lbl.PreferredWidth + 5, po.Y - 4);
				combox.Location = p;
				po.Y += combox.Height;
				combox.BringToFront();
				// SetControlEvent, combox_LostFocus and button1_Click all read the definition from
				// this Tag.
				combox.Tag = oppt;

				SetControlEvent(combox);
				combox.LostFocus+=new EventHandler(combox_LostFocus);
				// With the text weight style, material boxes get a text-changed handler that
				// recomputes weight from density.
				if (PSetUp.WeightStyle == "text")
				{//如果有重量属性采用文本方式，增加内容改变绑定事件
					if (oppt.pMDName == "数量")
					{
					}
					else if (oppt.pMDName == "材料")
					{//材质属性
						combox.TextChanged+=new EventHandler(cmb_textchanged);
					}
				}
				string name = "";
				if (oppt.bHas) name = oppt.pName;
				else if (oppt.bHas2)
				{
					name = oppt.pName2;
				}
				if (name.Length > 0)
				{
					if (oppt.bGeneralPPT)
					{
						// AttValue receives the raw expression and AttSolveValue the evaluated
						// value, from the manager that matches bGeneralPPT.
						cpm.Get2(name, out oppt.AttValue, out oppt.AttSolveValue);
					}
					else
						cpm1.Get2(name, out oppt.AttValue, out oppt.AttSolveValue);
				}
				// Values linked by an "sw-" expression, other than material, are locked;
				// double-clicking the label unlocks them, and button1_Click skips disabled boxes
				// so the link is not overwritten.
				if (oppt.AttValue.ToLower().IndexOf("sw-") >= 0 && (oppt.AttValue.ToLower().IndexOf("sw-material")==-1))
				{
					combox.Enabled = false;
					lbl.Tag = combox;
					lbl.MouseDoubleClick += new MouseEventHandler(lbl_MouseDoubleClick);
				}

				//判断是不是整理代码
				if (oppt.pMDName == "代号")
				{
					// The code-entry button overlays the right end of the code box and opens
					// AddCode through btnWriteCode_Click.
					Button btn = new Button();
					btn.Text = "";
					btn.FlatStyle = FlatStyle.Flat;
					btn.UseVisualStyleBackColor = true;
					btn.Width = 20;
					btn.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
					btn.Image =Interop.Office.Core.Properties.Resources.right_16x16;
					btn.Height = combox.Height;
					btn.Location = new Point(combox.Location.X + combox.Width - btn.Width, combox.Location.Y);
					btn.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
					btn.Tag = combox;
					btn.Click += new System.EventHandler(btnWriteCode_Click);
					this.panel2.Controls.Add(btn);
					btn.BringToFront();
				}

				#region  属性中有默认值的，判断值是否得到
				// Defaults apply only when the primary property is missing; the title gets the
				// document's extension so the link expression names the file.
				if (!oppt.bHas && oppt.DefaultVal.Length > 0)
				{
					string title=swModel.GetTitle();
					if(partProperties=="零件属性" && !title.ToLower().EndsWith(".sldprt"))
					{
						title+=".SLDPRT";
					}
					if(partProperties=="装配属性" && !title.ToLower().EndsWith(".sldasm"))
					{
						title+=".SLDASM";
					}
					if(partProperties=="工程图属性" && !title.ToLower().EndsWith(".slddrw"))
					{
						title+=".SLDDRW";
					}

					if (oppt.DefaultVal == "SW-Material")
					{
						if (partProperties == "零件属性")
						{
							string materialDb = "";
							string cfgSt=string.Empty;
							if (oppt.bGeneralPPT)
							{
								oppt.AttValue = "\"SW-Material@" + title+"\"";
							}
							else
							{
								cfgSt=swConfig.Name;
								oppt.AttValue = "\"SW-Material@@" + swConfig.Name + "@" + title+"\"";
							}
							PartDoc pDoc = (PartDoc)swModel;
							// An empty configuration name is passed for general properties.
							oppt.AttSolveValue = pDoc.GetMaterialPropertyName2(cfgSt, out materialDb);
						}
					}
					else if (oppt.DefaultVal.StartsWith("SW-"))
					{
						if (oppt.bGeneralPPT)
						{
							oppt.AttValue = "\"" + oppt.DefaultVal + "@" + title + "\"";
						}
						else
						{
							oppt.AttValue = "\"" + oppt.DefaultVal + "@@" + swConfig.Name + "@" + title + "\"";
						}
					}
					else
						oppt.AttSolveValue= oppt.DefaultVal;
				}
				#endregion


				// The box shows the evaluated value, not the raw expression.
				combox.Text = oppt.AttSolveValue;
				if (oppt.bSaveLastVal)
				{
					// A remembered value from PptTemp.cfg replaces the text when the property is
					// missing or holds a single space, and only if the remembered value is
					// non-empty.
					if ((!oppt.bHas) || oppt.AttSolveValue == " ")
					{
						string v = cInfo.getValue(oppt.pName, "PptTemp.cfg");
						if (v.Length > 0)
						{
							combox.Text = v;
						}
					}
				}
			}
			
			bAtLoading = false;
			Label lbl1 = new Label();
			po.Y -= 15;
			lbl1.Location = po;
			this.panel2.Controls.Add(lbl1);
			dt.Dispose();
			panel2.AutoScroll = true;
		}
		
		/// <summary>
		/// Setting DropDownHeight to 1 hides the native list so the material tree popup takes its
		/// place under the box.
		/// </summary>
		private void combox_Click(object sender, System.EventArgs e)
		{
			ComboBox cmb = (ComboBox)sender;
			cmb.DropDownHeight = 1;
			if (mtree == null)
			{
				mtree = new MaterialTree(ref cmb);
				mtree.FormBorderStyle = FormBorderStyle.None;
			}
			Point po = cmb.PointToScreen(new Point(0, cmb.Height));
			mtree.Location = po;
			mtree.Width = cmb.Width;
			mtree.Show();
			mtree.setCurrSelect(cmb.Text);
			int scHeight = Screen.PrimaryScreen.WorkingArea.Height;
			// The popup is cut to fit above the bottom of the working area; for example, with a
			// 1040 working height, top at 800 and current height 300, it becomes 240, and
			// otherwise it is set to 350.
			if (po.Y+mtree.Height>scHeight)
			{
				mtree.Height = scHeight - po.Y;
			}
			else mtree.Height = 350;
		}

		/// <summary>
		/// strRef picks the box's helper: a date picker, the current file name, the material tree
		/// on click, or a list from FillDataList for that category.
		/// </summary>
		internal void SetControlEvent(ComboBox cmbo)
		{
			OnePPt oppt = (OnePPt)cmbo.Tag;	//取出此框的属性数据
			if (oppt.strRef == "日期")
			{
				FillDateTime(ref cmbo);
			}
			else if (oppt.strRef == "当前文件名")
			{//获取当前文件名
				FillCurrentFileName(ref cmbo);
			}
			else if (oppt.strRef == "材料名称")
			{
				cmbo.Click += new EventHandler(combox_Click);
			}
			else FillAllUserDatas(ref cmbo, oppt.strRef);
		}

		private void FillDateTime(ref ComboBox cmbo)
		{
			// A 20-pixel picker overlays the box's right edge; its Tag points back to the box, so
			// dtp_ValueChanged can write the short date into it.
			DateTimePicker dtpicker = new DateTimePicker();
			dtpicker.DropDownAlign = LeftRightAlignment.Right;
			dtpicker.Size = new Size(20, 20);
			dtpicker.Location = new Point(cmbo.Location.X + cmbo.Width - dtpicker.Width, cmbo.Location.Y);
			dtpicker.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			dtpicker.Tag = cmbo;
			dtpicker.ValueChanged += new EventHandler(dtp_ValueChanged);
			cmbo.Parent.Controls.Add(dtpicker);
			dtpicker.BringToFront();
		}

		private void dtp_ValueChanged(object sender, System.EventArgs e)
		{
			DateTimePicker dtp = (DateTimePicker)sender;
			string v=dtp.Value.ToShortDateString();
			if(dtp.Tag!=null)
			{
				((Control)dtp.Tag).Text =v;
			}
		}

		/// <summary>
		/// For path "C:\a\b.sldprt" the extension and then the folder are removed, giving "b"; an
		/// unsaved document has an empty path, so nothing is cached and the name is computed again
		/// next time.
		/// </summary>
		private void FillCurrentFileName(ref ComboBox cmbo)
		{
			if (this.CurrentFileName != "")
			{
				cmbo.Items.Add(this.CurrentFileName);
				return;
			}
			if (AllData.iSwApp == null) return;
			if (AllData.iSwApp.ActiveDoc == null) return;
			ModelDoc2 swModel;
			swModel = (ModelDoc2)AllData.iSwApp.ActiveDoc;
			string title = swModel.GetPathName();
			if (title.IndexOf('.') != -1) title = title.Remove(title.LastIndexOf('.'));
			if (title.IndexOf('\\') != -1) title = title.Substring(title.LastIndexOf('\\') + 1);
			cmbo.Items.Add(title);
			this.CurrentFileName = title;
		}

		private void FillMaterialName(ref ComboBox cmbo)
		{
			// Fills the box with each distinct material name from PMaterial, one item per row.
			DataTable dt = db2.DBTable("select distinct [名称] from PMaterial");
			if (dt != null)
			{
				foreach (DataRow dr in dt.Rows)
				{
					cmbo.Items.Add(dr[0].ToString());
				}
				dt.Dispose();
			}
		}

		private void FillAllUserDatas(ref ComboBox cmbo,string strRef)
		{
			cmbo.Items.Clear();
			// Single quotes in the category are doubled inside the SQL literal, and a null
			// category becomes empty.
			string sql = "select [数据] from [FillDataList] where [类别]='" + (strRef ?? "").Replace("'", "''") + "'";
			DataTable dt = db2.DBTable(sql);
			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow dr in dt.Rows)
				{
					cmbo.Items.Add(dr[0].ToString());
				}
			}
			if (dt != null) dt.Dispose();
        }

		/// <summary>
		/// Finds the material box text by scanning arPPTs, reads that material's density, and
		/// multiplies it by the part volume in MMGS units; for example, 2000 × 7.85 = 15700,
		/// divided by 1000 when kilograms are set, then rounded to PSetUp.iDecimals places.
		/// </summary>
		private void cmb_textchanged(object sender, System.EventArgs e)
		{
			string materialName="";
			foreach(OnePPt oppt in arPPTs)
			{
				if (oppt.pMDName == "数量" || oppt.pName2 == "数量")
				{
					int su=0;
					try
					{
						su = Convert.ToInt16(panel2.Controls[oppt.pName].Text);
					}
					catch { }
				}
				if (oppt.pMDName == "材料" || oppt.pName2 == "材料")
				{
					materialName = panel2.Controls[oppt.pName].Text;
				}
			}
			if (materialName.Length > 0)
			{
				DataTable dt = db2.DBTable("select [密度] from PMaterial where [名称]='" + materialName.Replace("'", "''") + "'");
				if (dt != null && dt.Rows.Count > 0)
				{
					SolidWorks.Interop.sldworks.ModelDoc2 Model;
					Model = (ModelDoc2)AllData.iSwApp.ActiveDoc;
					float md = Convert.ToSingle(dt.Rows[0][0]);
					SolidWorksMethod sm = new SolidWorksMethod();
					double weight = sm.GetPartVolumn(Model, (int)swUnitSystem_e.swUnitSystem_MMGS) * md;
					if (PSetUp.bIsKg) weight = weight / 1000;
					weight = Math.Round(weight, PSetUp.iDecimals);					

				}
			}			
		}

		/// <summary>
		/// Boxes whose text differs from the loaded value turn pink and matching ones turn white;
		/// remembered properties also store their text in PptTemp.cfg.
		/// </summary>
		private void combox_LostFocus(object sender, System.EventArgs e)
		{
			if (this.bAtLoading == true) return;
			ComboBox cmbo = (ComboBox)sender;
			if (cmbo.Tag != null && cmbo.Tag.GetType() == typeof(OnePPt))
			{
				OnePPt ppt = (OnePPt)cmbo.Tag;
				if (cmbo.Text != ppt.AttSolveValue)
					cmbo.BackColor = Color.FromArgb(255, 235, 235);
				else
					cmbo.BackColor = Color.White;
				if (ppt.bSaveLastVal)
				{//存入临时文档，下次打开时，如果属性没有赋值，则采用最后一次值
					cfgInfo cInfo = new cfgInfo();
					cInfo.setValue(ppt.pName, cmbo.Text, "PptTemp.cfg");
				}
			}
		}

		/// <summary>
		/// After confirmation, the box is enabled and its AttValue cleared, so button1_Click saves
		/// the typed text instead of restoring the link.
		/// </summary>
		private void lbl_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Label lbl = (Label)sender;
			if (lbl.Tag == null) return;
			if (StringOperate.Alert("是否取消属性：" + lbl.Text + " 的自动获取值？ ", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				ComboBox cmb = (ComboBox)lbl.Tag;
				cmb.Enabled = true;
				((OnePPt)cmb.Tag).AttValue = "";
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Moving focus here first fires the edited box's LostFocus, so its last value is
			// stored before saving.
			this.button1.Focus();
			if (AllData.iSwApp == null) return;
			SolidWorks.Interop.sldworks.ModelDoc2  swModel;
			try
            {
				swModel = (ModelDoc2)AllData.iSwApp.ActiveDoc;
			}
			catch
			{
				// If reading the active document throws, the form closes without saving.
				Close();
				return;
			}
			if (swModel == null) return;
			string cfgName = string.Empty;
			Configuration swConfig;
			swConfig =(Configuration)((ModelDoc2)swModel).ConfigurationManager.ActiveConfiguration;
			if (swConfig != null) cfgName = swConfig.Name;
			SolidWorks.Interop.sldworks.CustomPropertyManager cpm = swModel.Extension.get_CustomPropertyManager(cfgName);
			SolidWorks.Interop.sldworks.CustomPropertyManager cpmGeneral = swModel.Extension.get_CustomPropertyManager(string.Empty);
            string tDocTitle = ((ModelDoc2)swModel).GetTitle();
			// Only unsaved documents whose title starts with a default part or assembly prefix are
			// retitled from the PSetUp.strNameStyleWeb pattern.
			if(((ModelDoc2)swModel).GetPathName().Length==0//没有保存过的
				&& tDocTitle.Length>0)
			{
				if	(	tDocTitle.StartsWith("零件")
					||	tDocTitle.StartsWith("装配体")
					||	tDocTitle.StartsWith("Part")
					||	tDocTitle.StartsWith("Assembly"))
				{//自动修改零件文件标题
					// Wrapping the four field names in quotes lets Split isolate them; for example
					// "代号-名称" becomes "'代号'-'名称'" and splits into "代号", "-" and "名称", where "-" is
					// one character and is appended literally.
					string nameStyle=PSetUp.strNameStyleWeb.Replace("名称","'名称'").Replace("标准","'标准'").Replace("代号","'代号'").Replace("规格","'规格'");
					string[] aS = nameStyle.Split(new Char[] { '\'', '"', '‘', '“', '”' });
					string docTitle = "";
					foreach (string partTitle in aS)
					{
						if (partTitle.Length != 0)
						{
							// Segments longer than one character with no brackets, angle bracket
							// or space are treated as property names.
							if (partTitle.Length>1 && partTitle.IndexOf('[') == -1 && partTitle.IndexOf(']') == -1 && partTitle.IndexOf('<') == -1&& partTitle.IndexOf(" ") == -1)
							{//说明这是一个属性
								bool bHas = false;
								foreach (OnePPt o in arPPTs)
								{
									if (o.pMDName == partTitle || o.pName2 == partTitle || o.pName == partTitle)
									{//说明此属性在页面中，可直接读取页面的值

                                        // A value on the page wins; otherwise the configuration
                                        // manager's evaluated value is used unless it is empty or
                                        // "<未定义>".
                                        docTitle += panel2.Controls[o.pName].Text;
										bHas = true;
										break;
									}
								}
								if (!bHas)
								{//不在页面中的属性，则查询模型中属性
									string sv="";
									string vv="";
									cpm.Get2(partTitle, out sv, out vv);
									if (vv.Length > 0 && vv != "<未定义>")
									{
										docTitle += vv;
									}
								}
							}
							else
								docTitle += partTitle;
						}
					}
					swModel.SetTitle2(PSetUp.getNameReplaceCode(docTitle));
				}
			}
			tDocTitle = ((ModelDoc2)swModel).GetTitle();
			string virpath= ((ModelDoc2)swModel).GetPathName();
			// Only enabled combo boxes that carry a definition in Tag are saved, which leaves out
			// locked linked values.
			foreach(Control ctr in panel2.Controls)
			{
				if (ctr.Tag != null && ctr.Enabled != false && ctr.GetType() == typeof(ComboBox))
				{
					OnePPt oPPt = (OnePPt)ctr.Tag;
					// For linked values, a changed material is first applied to the model through
					// setPartMaterial, then the box text is reset to the link, so the property
					// keeps its expression.
					if (oPPt.AttValue.ToLower().IndexOf("sw-") != -1)
					{
						if (oPPt.AttValue.ToLower().IndexOf("sw-material") != -1)
						{
							if (oPPt.AttSolveValue != ctr.Text)
							{
								string cfgSt = swConfig.Name;
								if (oPPt.bGeneralPPT) cfgSt = string.Empty;
								AllData.setPartMaterial((ModelDoc2)swModel, null, "", cfgSt, ctr.Text);
							}
						}
						ctr.Text = oPPt.AttValue;
					}
					// Date properties with fewer than 4 non-blank characters get the current time.
					if (oPPt.iType == (int)swCustomInfoType_e.swCustomInfoDate)
					{
						if (ctr.Text.Trim().Length < 4)
						{
							ctr.Text = DateTime.Now.ToString();
						}
					}
					// Existing properties are written only when the text differs from the raw
					// AttValue; missing ones are added under pName with the definition's type.
					if (oPPt.bHas)
					{
						if (oPPt.AttValue != ctr.Text)
						{
							if (oPPt.bGeneralPPT)
							{
								cpmGeneral.Set(oPPt.pName, ctr.Text);
							}
							else
								cpm.Set(oPPt.pName, ctr.Text);
						}
					}
					else
					{
						if (oPPt.bGeneralPPT)
							cpmGeneral.Add2(oPPt.pName, oPPt.iType, ctr.Text);
						else
							cpm.Add2(oPPt.pName, oPPt.iType, ctr.Text);
					}
				}
			}
			button2_Click(null, null);
		}

		/// <summary>
		/// When hosted, the grandparent of panel1 is expected to be a SplitContainer: Panel1 is
		/// shown again and Panel2 cleared before the form closes.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			if (!isEXEVersion)
			{
				Control ctr = this.panel1.Parent.Parent;
                if (ctr.GetType() == typeof(SplitContainer))
                {
					SplitContainer sp = (SplitContainer)ctr;
					sp.Panel1Collapsed = false;
					sp.Panel2.Controls.Clear();
				}
			}
			this.Close();
		}

		private void AddPPage_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			int width = this.Width;
			int height = this.Height;
			// Only sizes strictly inside these bounds are saved; the load-time clamp then narrows
			// them further.
			if (width > 150 && width < 800) Interop.Office.Core.Properties.Settings.Default.addPPage_width = width;
			if (height > 150 && height < 1500) Interop.Office.Core.Properties.Settings.Default.addPPage_height = height;
			Interop.Office.Core.Properties.Settings.Default.Save();
			if (mtree != null) mtree.saveCurrTree();
		}

		/// <summary>
		/// For every .sldprt and .sldasm file directly in the chosen folder, opens it, deletes the
		/// active configuration's properties, and moves each file-level property into that
		/// configuration with its raw value and type, then saves. For example, file-level "A"="x"
		/// ends up as configuration "A"="x".
		/// </summary>
		private void button3_Click_1(object sender, System.EventArgs e)
		{
			FolderBrowserDialog  fb = new FolderBrowserDialog();
			if (fb.ShowDialog()== DialogResult.OK)
			{
				System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(fb.SelectedPath);
				System.IO.FileInfo[] arF = d.GetFiles();
				foreach (System.IO.FileInfo f in arF)
				{
					string extn = f.Extension.ToLower();
					if (extn == ".sldprt" || extn == ".sldasm")
					{
						int ii = (int)swDocumentTypes_e.swDocPART;
						if (extn == ".sldasm") ii= (int)swDocumentTypes_e.swDocASSEMBLY;
						ModelDoc2 Model = (ModelDoc2)AllData.iSwApp.OpenDoc(f.FullName, ii);
						if (Model != null)
						{
							string cfgName = "";
							Configuration swConfig;
							swConfig = (Configuration)((ModelDoc2)Model).ConfigurationManager.ActiveConfiguration;
							if (swConfig != null) cfgName = swConfig.Name;
							SolidWorks.Interop.sldworks.CustomPropertyManager cpm = Model.Extension.get_CustomPropertyManager(cfgName);
							SolidWorks.Interop.sldworks.CustomPropertyManager cpmGeneral = Model.Extension.get_CustomPropertyManager(string.Empty);
							string[] arrS = (string[])cpm.GetNames();
							string[] arrG = (string[])cpmGeneral.GetNames();
							System.Collections.ArrayList arNames = new ArrayList();
							System.Collections.ArrayList arNamesG = new ArrayList();
							if (arrS != null && arrS.Length > 0) arNames.AddRange(arrS);
							if (arrG != null && arrG.Length > 0) arNamesG.AddRange(arrG);

							foreach(object pName in arNames)
							{
								cpm.Delete(pName.ToString());
							}
							foreach (object pName in arNamesG)
							{
								string val = ""; string res = "";
								cpmGeneral.Get2(pName.ToString(), out val, out res);
								int iType=cpmGeneral.GetType2(pName.ToString());
								cpmGeneral.Delete(pName.ToString());
								cpm.Add2(pName.ToString(), iType, val);
							}
							
							Model.Save();
						}
					}
				}
			}
		}
		


		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Container components are released only on explicit disposal.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPPage));
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblDataMgr = new System.Windows.Forms.LinkLabel();
			this.lblPPTmgr = new System.Windows.Forms.LinkLabel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.lblReadRefPPt = new System.Windows.Forms.LinkLabel();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.panel1.Controls.Add(this.lblDataMgr);
			this.panel1.Controls.Add(this.lblPPTmgr);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.lblReadRefPPt);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(311, 466);
			this.panel1.TabIndex = 0;
			// 
			// lblDataMgr
			// 
			this.lblDataMgr.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblDataMgr.AutoSize = true;
			this.lblDataMgr.Location = new System.Drawing.Point(194, 16);
			this.lblDataMgr.Name = "lblDataMgr";
			this.lblDataMgr.Size = new System.Drawing.Size(53, 12);
			this.lblDataMgr.TabIndex = 8;
			this.lblDataMgr.TabStop = true;
			this.lblDataMgr.Text = "数据管理";
			this.lblDataMgr.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblDataMgr_LinkClicked);
			// 
			// lblPPTmgr
			// 
			this.lblPPTmgr.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblPPTmgr.AutoSize = true;
			this.lblPPTmgr.Location = new System.Drawing.Point(57, 16);
			this.lblPPTmgr.Name = "lblPPTmgr";
			this.lblPPTmgr.Size = new System.Drawing.Size(53, 12);
			this.lblPPTmgr.TabIndex = 7;
			this.lblPPTmgr.TabStop = true;
			this.lblPPTmgr.Text = "属性管理";
			this.lblPPTmgr.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPPTmgr_LinkClicked);
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Location = new System.Drawing.Point(2, 44);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(308, 419);
			this.panel2.TabIndex = 0;
			// 
			// button2
			// 
			this.button2.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.button2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.button2.Image = global::Interop.Office.Core.Properties.Resources.sldcancel;
			this.button2.Location = new System.Drawing.Point(154, 4);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(36, 36);
			this.button2.TabIndex = 1;
			this.button2.UseVisualStyleBackColor = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.button1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.button1.Image = global::Interop.Office.Core.Properties.Resources.sldok;
			this.button1.Location = new System.Drawing.Point(114, 4);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(36, 36);
			this.button1.TabIndex = 0;
			this.button1.UseVisualStyleBackColor = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// lblReadRefPPt
			// 
			this.lblReadRefPPt.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblReadRefPPt.AutoSize = true;
			this.lblReadRefPPt.Location = new System.Drawing.Point(195, 16);
			this.lblReadRefPPt.Name = "lblReadRefPPt";
			this.lblReadRefPPt.Size = new System.Drawing.Size(101, 12);
			this.lblReadRefPPt.TabIndex = 9;
			this.lblReadRefPPt.TabStop = true;
			this.lblReadRefPPt.Text = "读取对应零件属性";
			this.lblReadRefPPt.Visible = false;
			this.lblReadRefPPt.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblReadRefPPt_LinkClicked);
			// 
			// AddPPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(311, 466);
			this.Controls.Add(this.panel1);
			this.helpProvider1.SetHelpKeyword(this, "27.填写属性.html");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.helpProvider1.SetHelpString(this, "27.填写属性.html");
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddPPage";
			this.helpProvider1.SetShowHelp(this, true);
			this.Tag = "-1";
			this.Text = "添加属性";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddPPage_FormClosing);
			this.Load += new System.EventHandler(this.AddPPage_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
