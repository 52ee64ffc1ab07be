namespace Galrarix.B.enums
{
    /// <summary>
    /// 悬浮球菜单项（Ball.ApplicationMenuClick）
    /// </summary>
    public enum MenuType
    {
        /// <summary>打开主面板</summary>
        Main,
        /// <summary>退出程序</summary>
        Exit
    }
}
