/*
 * Serializable picture record that links to a product by ID and has a sort position and a
 * real-item flag.
 */
using System;

namespace Galrarix.B.Model
{
    /// <summary>
    /// 当前产品对象
    /// </summary>
    [Serializable]
    public class ProductPictureObj
    {
        public int Id { get; set; }
        public string ProductId { get; set; }

        public int SortId { get; set; }

        /// <summary>
        /// 是否是产品实物图片
        /// </summary>
        public bool IsEntityPic { get; set; }

    }
}
