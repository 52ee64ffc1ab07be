using System.Configuration;

namespace Interop.Office.Core.Properties
{
	/// <summary>
	/// 用户设置：添加属性窗口的大小
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("311")]
		public int addPPage_width
		{
			get { return (int)this["addPPage_width"]; }
			set { this["addPPage_width"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("466")]
		public int addPPage_height
		{
			get { return (int)this["addPPage_height"]; }
			set { this["addPPage_height"] = value; }
		}
	}
}
