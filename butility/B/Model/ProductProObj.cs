/*
 * Defines serializable product attribute records and a comparer that counts two records as
 * duplicates when their ProName strings are equal, whatever their value, SKU or product.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B.Model
{
    /// <summary>
    /// 过滤重复的产品属性
    /// </summary>
    public class ProductProObjDistinct : IEqualityComparer<ProductProObj>
    {
        #region IEqualityComparer<ProductProObj> 成员

        public bool Equals(ProductProObj x, ProductProObj y)
        {
            return x.ProName == y.ProName;
        }

        public int GetHashCode(ProductProObj obj)
        {
            // A constant hash puts all records in one bucket, so Distinct and HashSet decide
            // duplicates only through Equals.
            return 0;
        }

        #endregion
    }

    
    [Serializable]
    public class ProductProObj
    {
        public int ID { get; set; }

        public string ProdID { get; set; }

        public string SkuID { get; set; }

        public int ProID { get; set; }

        public string ProName { get; set; }

        public int SortID { get; set; }

        public string ProValue { get; set; }
    }
}
