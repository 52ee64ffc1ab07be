using System;

namespace Interop.Office.Core
{
	/// <summary>
	/// 工具集的设置
	/// </summary>
	internal static class PSetUp
	{
		// 重量属性的填写方式："text" 时随材料改变而计算
		internal static string WeightStyle = "text";
		// 重量单位为千克
		internal static bool bIsKg = true;
		// 重量保留的小数位数
		internal static int iDecimals = 2;
		// 新文件的命名方式，名称/标准/代号/规格取自属性
		internal static string strNameStyleWeb = "代号 名称";
		// 设计表导出的 Excel 文件扩展名
		internal static string ExcelExtension = ".xlsx";

		/// <summary>
		/// 把文件名中不能用的字符换成 "_"
		/// </summary>
		internal static string getNameReplaceCode(string name)
		{
			foreach (char c in "\\/:*?\"<>|")
			{
				name = name.Replace(c, '_');
			}
			return name;
		}
	}
}
