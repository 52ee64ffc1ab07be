/*
 * Returns the ProductProObj list for a package id by passing the string unchanged to
 * ProductProBLL.
 */
using System;
using System.Collections.Generic;
using Galrarix.B.Offline.BLL;
using Galrarix.B.Model;

namespace Galrarix.B.RemotingModel
{
    public class ProductProRemoting : MarshalByRefObject
    {
        public List<ProductProObj> GetProductProListByPkgID(string strPkgId)
        {
            return ProductProBLL.GetProductProListByPkgID(strPkgId);
        }
    }
}
