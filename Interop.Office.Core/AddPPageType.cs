using System;
using System.Drawing;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	/// <summary>
	/// 数据管理：选择属性库中的一个数据表（数据类别、数据列表、材料库），在 AddPPageType_Material 中编辑
	/// </summary>
	internal class AddPPageType : Form
	{
		private ListBox lstTables = new ListBox();

		internal AddPPageType()
		{
			Text = "数据管理";
			ShowIcon = false;
			ClientSize = new Size(220, 120);
			lstTables.Dock = DockStyle.Fill;
			lstTables.Items.AddRange(new object[] { "数据类别", "数据列表", "材料库" });
			lstTables.DoubleClick += new EventHandler(lstTables_DoubleClick);
			Controls.Add(lstTables);
		}

		private void lstTables_DoubleClick(object sender, EventArgs e)
		{
			AddPPageType_Material frm;
			switch (lstTables.SelectedIndex)
			{
				case 0:
					frm = new AddPPageType_Material("FillDataType", null, "[排序号]", "编号", "insert into [FillDataType]([类别]) values('')");
					break;
				case 1:
					frm = new AddPPageType_Material("FillDataList", null, "[类别],[排序号]", "编号", "insert into [FillDataList]([类别],[数据]) values('','')");
					break;
				case 2:
					frm = new AddPPageType_Material("PMaterial", null, "[规格],[名称]", "id", "insert into [PMaterial]([名称],[规格]) values('','')");
					break;
				default:
					return;
			}
			frm.Text = "数据管理 - " + lstTables.SelectedItem;
			frm.Show();
		}
	}
}
