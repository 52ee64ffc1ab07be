using System;
using SolidWorks.Interop.sldworks;

namespace Interop.Office.Core
{
	partial class AddPartToAssembly
	{
		/// <summary>
		/// 模型空间的点在当前视图中的屏幕位置（像素，y 向下）：视图变换的旋转、平移和缩放
		/// </summary>
		internal int[] ModelToScreenSpace(ModelDoc2 doc, double[] pt)
		{
			ModelView view = (ModelView)doc.ActiveView;
			double[] t = (double[])view.Transform.ArrayData;
			double x = (pt[0] * t[0] + pt[1] * t[3] + pt[2] * t[6] + t[9]) * t[12];
			double y = (pt[0] * t[1] + pt[1] * t[4] + pt[2] * t[7] + t[10]) * t[12];
			return new int[] { (int)x, -(int)y };
		}
	}
}
