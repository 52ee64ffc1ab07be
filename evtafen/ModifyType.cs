namespace Galrarix.B
{
    /// <summary>
    /// frmModifyUserGroup 移动的是好友还是好友分组
    /// </summary>
    public enum ModifyType
    {
        Friend,
        Group
    }
}
