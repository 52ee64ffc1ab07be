/*
 * Lets remote callers read ProductStuObj records through ProductStuBLL: either every record for a
 * package id, or one record found by its id within that package.
 */
using System;
using System.Collections.Generic;
using Galrarix.B.Model;
using Galrarix.B.Offline.BLL;

namespace Galrarix.B.RemotingModel
{
    public class ProductStuRemoting : MarshalByRefObject
    {
        public List<ProductStuObj> GetProductStuObjList(string strPkgId)
        {
            return ProductStuBLL.GetProductStuObjList(strPkgId);
        }

        public ProductStuObj GetProductStuObjById(string id, string strPkgId)
        {
            return ProductStuBLL.GetProductStuObjById(id, strPkgId);
        }
    }
}
