using System;

namespace Galrarix.B
{
    /// <summary>
    /// 插件信息
    /// </summary>
    public class PluginObj : BaseLeaf
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 排序ID
        /// </summary>
        public int SortID { get; set; }

        /// <summary>
        /// 插件相对路径
        /// </summary>
        public string PluginPath { get; set; }

        /// <summary>
        /// PluginPath is relative, so whoever loads the plugin must resolve it against a base
        /// folder.
        /// </summary>
        public string Description { get; set; }
    }
}
