using System;

namespace Galrarix.B.Model
{
    /// <summary>
    /// 新的产品分类非公司推广类别
    /// </summary>
    [Serializable]
    public class PkgClassExtObj
        : BaseGroup
    {
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 路径关键字，近似于类别的路径，用于验证是否为子类
        /// </summary>
        public String SPath { get; set; }
    }
}
