/*
 * Defines a serializable product leaf and a comparer that dedupes BaseLeaf items by the product's
 * string ID. The product's ViewName shows the promoted name when it is set, and the plain name
 * otherwise.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B
{
    /// <summary>
    /// 过滤重复的产品
    /// </summary>
    public class ProductObjDistinct : IEqualityComparer<BaseLeaf>
    {
        #region IEqualityComparer<ProductObj> 成员

        public bool Equals(BaseLeaf x, BaseLeaf y)
        {
            // Both arguments are cast, so a BaseLeaf that is not a ProductObj throws
            // InvalidCastException, and the comparison reads ProductObj's own string ID.
            return ((ProductObj)x).ID == ((ProductObj)y).ID;
        }

        public int GetHashCode(BaseLeaf obj)
        {
            // Every item gets the same hash, so deduplication relies entirely on the Equals
            // comparison above.
            return 0;
        }

        #endregion
    }

    [Serializable]
    public class ProductObj : BaseLeaf
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string PromoteName { get; set; }

        public string ProdBrief { get; set; }

        /// <summary>
        /// 是否有网销商品
        /// </summary>
        public bool HasWX { get; set; }

        /// <summary>
        /// 分类Id
        /// </summary>
        public int CID { get; set; }        

        public override string ViewName
        {
            get
            {
                // Only an empty string falls back to Name, so a null PromoteName is returned as
                // null; for example, null with Name "Pen" yields null.
                if (PromoteName != "")
                {
                    return PromoteName;
                }
                else
                {
                    return this.Name;
                }
            }
        }
    }
}
