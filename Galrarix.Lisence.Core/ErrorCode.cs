namespace Dillon.Security
{
    /// <summary>
    /// 授权检查的结果（成员名取自 027 的 PageCode）。数值与 008 PageCode 读的返回值一致：
    /// 99 已注册，1 已过期；2、3 是试用中（SoftReg.CheckLisence 直接返回）。
    /// </summary>
    public enum ErrorCode
    {
        证书过期 = 1,
        系统时间倒退 = 4,
        非法证书 = 5,
        午夜日期超过 = 99   //证书不过期
    }
}
