/*
 * Serializable SKU record that holds its ID, its product's ID and a name.
 */
using System;

namespace Galrarix.B.Model
{
    /// <summary>
    /// 产品sku对象
    /// </summary>
    [Serializable]
    public class ProductStuObj
    {
        public string ID { get; set; }

        public string ProdID { get; set; }

        public string SkuName { get; set; }
    }
}
