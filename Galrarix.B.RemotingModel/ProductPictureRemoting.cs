/*
 * Returns the ProductPictureObj list for a package id by passing the string unchanged to
 * ProductPictureBLL.
 */
using System;
using System.Collections.Generic;
using Galrarix.B.Model;
using Galrarix.B.Offline.BLL;

namespace Galrarix.B.RemotingModel
{
    public class ProductPictureRemoting : MarshalByRefObject
    {
        public List<ProductPictureObj> GetPictureByPkgId(string strPkgId)
        {
            return ProductPictureBLL.GetPictureByPkgId(strPkgId);
        }
    }
}
