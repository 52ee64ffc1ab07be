namespace Galrarix.B
{
    /// <summary>
    /// Region depth: 0 is province, 3 is township. The numbers are stored, so keep them stable.
    /// </summary>
    public enum EnumClass
    {
        /// <summary>
        /// 省级
        /// </summary>
        Level1 = 0,

        /// <summary>
        /// 市级
        /// </summary>
        Level2 = 1,

        /// <summary>
        /// 县区级
        /// </summary>
        Level3 = 2,

        /// <summary>
        /// 乡镇级
        /// </summary>
        Level4 = 3
    }
}
