using System;
using System.Data;
using SolidWorks.Interop.swconst;

namespace Interop.Office.Core
{
	/// <summary>
	/// 一个属性定义（属性库 PPName 的一行）及其在当前文档中的值
	/// </summary>
	internal class OnePPt
	{
		internal string pName, pName2, pMDName, DefaultVal, strRef;
		internal int iType;
		internal bool bGeneralPPT, bSaveLastVal;
		// 文档中是否已有此属性（一级名称 / 二级名称）
		internal bool bHas, bHas2;
		// 属性值及其计算结果
		internal string AttValue = "", AttSolveValue = "";

		internal OnePPt(DataRow dr)
		{
			pName = dr["属性名称"].ToString();
			pName2 = dr["二级名称"].ToString();
			pMDName = dr["MDName"].ToString();
			DefaultVal = dr["默认值"].ToString();
			strRef = dr["关联数据"].ToString();
			bGeneralPPT = dr["InGeneral"] != DBNull.Value && Convert.ToBoolean(dr["InGeneral"]);
			bSaveLastVal = dr["保存最后值"] != DBNull.Value && Convert.ToBoolean(dr["保存最后值"]);
			switch (dr["数据类型"].ToString())
			{
				case "整数": iType = (int)swCustomInfoType_e.swCustomInfoNumber; break;
				case "小数": iType = (int)swCustomInfoType_e.swCustomInfoDouble; break;
				case "日期": iType = (int)swCustomInfoType_e.swCustomInfoDate; break;
				case "是或否": iType = (int)swCustomInfoType_e.swCustomInfoYesOrNo; break;
				default: iType = (int)swCustomInfoType_e.swCustomInfoText; break;
			}
		}
	}

	/// <summary>
	/// 模型中的一个自定义属性：名称、类型、计算后的值
	/// </summary>
	internal class OneSldPPt
	{
		internal string name;
		internal int iType;
		internal string solValue;
	}
}
