namespace System.ContinuousRun
{
    /// <summary>
    /// ucLan、ucCompanyGroup2 所用的转换扩展
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool ToBoolean(this object value, bool def)
        {
            return Galrarix.MdConvert.ToBoolean(value, def);
        }

        public static int ToInt32(this object value)
        {
            return Galrarix.MdConvert.ToInt32(value, 0);
        }
    }
}
