/*
 * Lets remote callers look up company records. Each method passes its arguments unchanged to the
 * matching static ComparyBLL method and returns that result, so instances keep no state of their
 * own.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B.RemotingModel
{
    public class ComparyRemoting : MarshalByRefObject
    {
        public List<Galrarix.BaseLeaf> GetListCompanyObjByClassId(int cid)
        {
            return Galrarix.B.Offline.BLL.ComparyBLL.GetListCompanyObjByClassId(cid);
        }

		/// <summary>
		/// The BLL fills nTotal, and remoting sends the ref value back to the caller along with the
		/// page of results.
		/// </summary>
		public List<Galrarix.BaseLeaf> GetListCompanyObjByClassId(int cid, int page, int nCount, ref int nTotal )
		{
			return Galrarix.B.Offline.BLL.ComparyBLL.GetListCompanyObjByClassId(cid, page, nCount, ref nTotal);
		}

		public CompanyObj GetCompanyObjById(int id)
		{
			return Galrarix.B.Offline.BLL.ComparyBLL.GetCompanyObjById(id);
		}

		public List<Galrarix.BaseLeaf> GetListCompByCompName(string strCompName, int page, int nCount, ref int nTotal, int cId)
		{
			return Galrarix.B.Offline.BLL.ComparyBLL.GetListCompByCompName(strCompName, page, nCount, ref nTotal, cId);
		}
    }
}
