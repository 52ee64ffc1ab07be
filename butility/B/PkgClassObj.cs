/*
 * Serializable category group that adds path, key, sort and creation fields, all stored as
 * strings, so any ordering on them is textual.
 */
using System;

namespace Galrarix.B
{
    [Serializable]
    public class PkgClassObj
        : BaseGroup
    {
        // 类别路径
        public String CPath { get; set; }
        // 路径关键字，近似于类别的路径，用于验证是否为子类
        public String CKey { get; set; }
        // 排序ID
        public String SortID { get; set; }
        // 创建日期
        public String CreateDate { get; set; }
    }
}
