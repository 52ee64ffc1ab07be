/*
 * Action a plugin list row's button offers, set per row by ucSoftPanel.
 */
namespace Galrarix.B
{
    /// <summary>
    /// 插件按钮显示形式
    /// </summary>
    public enum BtnViewStyle
    {
        Install,
        Update,
        Start,
        Stop,
        SuccessUnstall
    }
}
