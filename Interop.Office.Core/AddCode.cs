using System;
using System.Drawing;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	/// <summary>
	/// 整理代号：在 (x,y) 处编辑代号，确定后由 Backcode 取回
	/// </summary>
	internal class AddCode : Form
	{
		private TextBox txtCode = new TextBox();

		internal AddCode(int x, int y, string code)
		{
			Text = "代号";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			Location = new Point(x, y);
			ClientSize = new Size(260, 60);
			txtCode.Text = code;
			txtCode.SetBounds(6, 6, 248, 21);
			Button btnOK = new Button();
			btnOK.Text = "确定";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(98, 32, 75, 23);
			Button btnCancel = new Button();
			btnCancel.Text = "取消";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(179, 32, 75, 23);
			Controls.AddRange(new Control[] { txtCode, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		internal string Backcode
		{
			get { return txtCode.Text; }
		}
	}

	/// <summary>
	/// 导入代号的窗口，opened at (x,y) by AddPPage.btn2ImportCode_Click (a handler no control is wired to). The tree
	/// does not say what it imports, so it holds nothing.
	/// </summary>
	internal class AddCodeByImport : Form
	{
		internal AddCodeByImport(int x, int y)
		{
			Text = "导入代号";
			StartPosition = FormStartPosition.Manual;
			Location = new Point(x, y);
		}
	}
}
