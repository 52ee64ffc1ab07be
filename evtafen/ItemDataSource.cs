namespace Galrarix.B
{
    /// <summary>
    /// 软件中心一行插件的数据 (ucPluginListItem)
    /// </summary>
    public class ItemDataSource
    {
        public PluginObj Plugin { get; set; }
        /// <summary>按钮显示形式</summary>
        public BtnViewStyle PluginBtnStyle { get; set; }
        /// <summary>服务器上有该插件</summary>
        public bool IsExistsOnServer { get; set; }
    }
}
