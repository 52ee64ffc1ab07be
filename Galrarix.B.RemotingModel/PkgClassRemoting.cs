/*
 * Passes package class queries to PkgClassBLL for remote callers: the cached list, the children of
 * a parent id, all children for a path string, and one class by id.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B.RemotingModel
{
    public class PkgClassRemoting : MarshalByRefObject
	{
		public List<PkgClassObj> GetCacheList()
		{
			return Galrarix.B.Offline.BLL.PkgClassBLL.GetCacheList();
		}

		public List<BaseGroup> GetChildren(int pId)
		{
			return Galrarix.B.Offline.BLL.PkgClassBLL.GetChildren(pId);
		}
		
		/// <summary>
		/// The parent is given as a string here, while GetChildren takes an integer id.
		/// </summary>
		public List<BaseGroup> GetAllChildrenByCPath(string strPId)
		{
			return Galrarix.B.Offline.BLL.PkgClassBLL.GetAllChildrenByCPath(strPId);
		}
		
		public PkgClassObj GetPkgClassObj(int id)
		{
			return Galrarix.B.Offline.BLL.PkgClassBLL.GetPkgClassObj(id);
		}
    }
}
