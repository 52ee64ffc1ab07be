using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	/// <summary>
	/// 提示框与文本文件
	/// </summary>
	internal class StringOperate
	{
		internal static void Alert(string msg)
		{
			MessageBox.Show(msg, "提示");
		}

		internal static DialogResult Alert(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(msg, caption, buttons, icon);
		}

		internal string ReadTextFile(string path, Encoding encoding)
		{
			return File.ReadAllText(path, encoding);
		}
	}
}
