/*
 * Gives remote callers product queries and one delete, all handled by ProductBLL. Most lookups
 * come as a pair: an unpaged form that returns the whole list, and a paged form that takes page,
 * nCount and ref nTotal. In the paged form the BLL fills nTotal and remoting carries it back.
 * Lookups by category id, extended category id, company or product name all return BaseLeaf lists,
 * and nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using Galrarix.B.Offline.BLL;

namespace Galrarix.B.RemotingModel
{
    public class ProductRemoting : MarshalByRefObject
    {        
        public List<Galrarix.BaseLeaf> GetChildrenByCID(int cId)
        {
			return ProductBLL.GetChildrenByCID(cId);
        }

		public List<Galrarix.BaseLeaf> GetChildrenByCID(int cId, int page, int nCount, ref int nTotal)
		{
			return ProductBLL.GetChildrenByCID(cId, page, nCount, ref nTotal);
		}

		public List<Galrarix.BaseLeaf> GetChildrenByCExtId(int cId)
		{
			return ProductBLL.GetChildrenByCExtId(cId);
		}

		public List<Galrarix.BaseLeaf> GetChildrenByCExtId(int cId, int page, int nCount, ref int nTotal)
		{
			return ProductBLL.GetChildrenByCExtId(cId, page, nCount, ref nTotal);
		}

		public List<Galrarix.BaseLeaf> GetChildrenTop4ByCExtId(int cid)
		{
			return ProductBLL.GetChildrenTop4ByCExtId(cid);
		}

        #region 企业产品

        /// <summary>
        /// 得到某企业的产品（根据 企业ID）
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public List<Galrarix.BaseLeaf> GetChildrenByCompID(int compId, int page, int nCount, ref int nTotal)
        {
            return ProductBLL.GetChildrenByCompID(compId, page, nCount, ref nTotal);
        }

        #endregion

        public ProductObj GetProductObjById(string id)
        {
            // The second argument is always an empty string, so a remote caller cannot choose it.
            return ProductBLL.GetProductObjById(id, "");
        }

        public List<Galrarix.BaseLeaf> GetProductObjByProName(string strProName, int page, int nCount, ref int nTotal, int cId)
        {
            return ProductBLL.GetProductObjByProName(strProName, page, nCount, ref nTotal, cId);
        }

        /// <summary>
        /// This is an unpaged name search for one company; the overload below adds a category id.
        /// </summary>
        public List<Galrarix.BaseLeaf> GetProductObjByProALLName(int compId, string strProName)
        {
            return ProductBLL.GetProductObjByProALLName(compId, strProName);
        }

        public List<Galrarix.BaseLeaf> GetProductObjByProALLName(int compId, int cid, string strProName)
        {
            return ProductBLL.GetProductObjByProALLName(compId, cid, strProName);
        }

        /// <summary>
        /// Returns nothing, so the caller gets no signal of whether any record matched. Exceptions
        /// from the BLL still reach the caller.
        /// </summary>
        public void DeleteAllInfoById(string id)
        {
			ProductBLL.DeleteAllInfoById(id);
        }


        public List<Galrarix.BaseLeaf> GetProductByIDSearch(int cId, int page, int nCount, ref int nTotal, string proname, int compid)
        {
			return ProductBLL.GetProductByIDSearch(cId, page, nCount, ref nTotal, proname, compid);
        }

        /// <summary>
        /// This is the same search as GetProductByIDSearch, but without a category id.
        /// </summary>
        public List<Galrarix.BaseLeaf> GetProductNoIDSearch(int page, int nCount, ref int nTotal, string proname, int compid)
        {
            return ProductBLL.GetProductNoIDSearch(page, nCount, ref nTotal, proname, compid);
        }
    }
}
