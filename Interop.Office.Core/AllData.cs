using System;
using System.IO;
using System.Text;
using Galrarix;
using SolidWorks.Interop.sldworks;

namespace Interop.Office.Core
{
	/// <summary>
	/// 工具集共用的数据：SolidWorks 程序、启动目录、数据库
	/// </summary>
	internal static class AllData
	{
		/// <summary>
		/// The SolidWorks application: the one 016's SolidWorksSession connects to or is handed by the host.
		/// </summary>
		internal static ISldWorks iSwApp
		{
			get { return SolidWorksSession.iSwApp; }
			set { SolidWorksSession.iSwApp = value; }
		}

		/// <summary>
		/// 本程序集所在目录：加载它的目录（插件的 AppDomain 影像复制时，Location 在缓存中，CodeBase 仍是原文件）。
		/// 017 loads the dll by a path written with '\', which Mono keeps as part of the file name.
		/// </summary>
		internal static string StartUpPath
		{
			get { return Path.GetDirectoryName(new Uri(typeof(AllData).Assembly.CodeBase).LocalPath.Replace('\\', Path.DirectorySeparatorChar)); }
		}

		/// <summary>
		/// 打开数据库 Data\&lt;name&gt;.db；第一次使用时由 Data\&lt;name&gt;.sql 建立
		/// </summary>
		internal static DBMethod getDBMethod(dbnames name)
		{
			string dbFile = Path.Combine(StartUpPath, "Data", name + ".db");
			DBMethod db = new DBMethod(dbFile);
			if (!File.Exists(dbFile))
			{
				db.Excute(File.ReadAllText(Path.Combine(StartUpPath, "Data", name + ".sql"), Encoding.UTF8));
			}
			return db;
		}

		/// <summary>
		/// 设置零件（或部件所引用零件）在配置 cfgName 中的材料
		/// </summary>
		internal static void setPartMaterial(ModelDoc2 model, Component2 comp, string db, string cfgName, string material)
		{
			if (comp != null)
			{
				model = (ModelDoc2)comp.GetModelDoc2();
			}
			PartDoc part = model as PartDoc;
			if (part != null)
			{
				part.SetMaterialPropertyName2(cfgName, db, material);
			}
		}
	}
}
