namespace Galrarix.B
{
    /// <summary>
    /// 消息提示框的图标 (frmMessageBox)
    /// </summary>
    public enum MessageBoxInfoIcon
    {
        Info,
        Warning,
        Error,
        Question
    }
}
