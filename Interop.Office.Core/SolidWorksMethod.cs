using System;
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Interop.Office.Core
{
	/// <summary>
	/// The SolidWorks helpers 007 calls, done by 016's Galrarix.SolidWorksMethod.
	/// </summary>
	internal class SolidWorksMethod
	{
		private Galrarix.SolidWorksMethod swMethod = new Galrarix.SolidWorksMethod();

		/// <summary>
		/// 读取自定义属性（当前配置、文档级），每个属性带类型
		/// </summary>
		internal List<OneSldPPt> GetAllCustomPropertyInfo(ModelDoc2 swModel, Component2 swComponent, bool activeConfiguration, bool allConfiguration, Feature feature)
		{
			List<OneSldPPt> l = new List<OneSldPPt>();
			// 016 gives names and values only; the types are read from the manager each list came from.
			if (activeConfiguration && !AddInfo(l, swModel, swComponent, true, feature)) return null;
			if (allConfiguration && !AddInfo(l, swModel, swComponent, false, feature)) return null;
			return l;
		}

		private bool AddInfo(List<OneSldPPt> l, ModelDoc2 swModel, Component2 swComponent, bool activeConfiguration, Feature feature)
		{
			List<Galrarix.Attribute> atts = swMethod.GetComponentProperties(swModel, swComponent, activeConfiguration, !activeConfiguration, feature);
			if (atts == null) return false;
			CustomPropertyManager cpm;
			if (feature != null) cpm = feature.CustomPropertyManager;
			else if (swModel == null) cpm = ((ModelDoc2)swComponent.GetModelDoc()).Extension.get_CustomPropertyManager(activeConfiguration ? swComponent.ReferencedConfiguration : "");
			else cpm = swModel.Extension.get_CustomPropertyManager(activeConfiguration ? ((Configuration)swModel.GetActiveConfiguration()).Name : "");
			foreach (Galrarix.Attribute a in atts)
			{
				OneSldPPt o = new OneSldPPt();
				o.name = a.mName;
				o.solValue = a.solValue;
				o.iType = cpm.GetType2(a.mName);
				l.Add(o);
			}
			return true;
		}

		/// <summary>
		/// 零件体积：MMGS 为立方毫米，其它为立方米
		/// </summary>
		internal double GetPartVolumn(ModelDoc2 model, int unitSystem)
		{
			double v = swMethod.GetVolume(model, 12);
			if (unitSystem == (int)swUnitSystem_e.swUnitSystem_MMGS) v = v * 1e9;
			return v;
		}
	}
}
