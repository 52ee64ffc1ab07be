namespace Galrarix.B
{
    /// <summary>
    /// 主窗口的停靠位置
    /// </summary>
    public static class AppSet
    {
        /// <summary>
        /// 0 不停靠，1 左边，2 上边，3 右边
        /// </summary>
        public static int DockDirect;
    }
}
