using System.Drawing;
using System.Resources;

namespace Interop.Office.Core.Properties
{
	/// <summary>
	/// 工具集的图片（Resources.resx）
	/// </summary>
	internal class Resources
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("Interop.Office.Core.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		private static Bitmap Get(string name)
		{
			return (Bitmap)ResourceManager.GetObject(name);
		}

		internal static Bitmap right_16x16 { get { return Get("right_16x16"); } }
		internal static Bitmap sldcancel { get { return Get("sldcancel"); } }
		internal static Bitmap sldok { get { return Get("sldok"); } }
		internal static Bitmap file { get { return Get("file"); } }
		internal static Bitmap delete { get { return Get("delete"); } }
		internal static Bitmap down_16x16 { get { return Get("down_16x16"); } }
		internal static Bitmap refresh { get { return Get("refresh"); } }
	}
}
