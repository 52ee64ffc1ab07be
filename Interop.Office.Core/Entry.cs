using System;
using System.IO;
using System.Windows.Forms;
using Interop.Office.Core;

namespace xKWk5UbQVFJ3ij4qndu
{
	/// <summary>
	/// 工具集入口。017's Galrarix.Plugin.Old.Tools.Open(tag) finds it by these names and shows the form returned.
	/// 工具代码：101 添加属性（AddPPage）；103 添加标准件、104 添加大类、105 添加子类（frmAll_Import，零件库在 PartLib）。
	/// 其它代码返回 null。
	/// </summary>
	public class x0mcr2397b736a2a3
	{
		public static object x0trf2396b736a2a3(int tag, bool bIsExeVersion)
		{
			switch (tag)
			{
				case 101: return new AddPPage(bIsExeVersion);
				case 103: return PartLibForm(2);
				case 104: return PartLibForm(0);
				case 105: return PartLibForm(1);
			}
			return null;
		}

		private static Form PartLibForm(int page)
		{
			return new frmAll_Import(AllData.getDBMethod(dbnames.gb), page, "", "", Path.Combine(AllData.StartUpPath, "PartLib") + Path.DirectorySeparatorChar);
		}
	}
}
