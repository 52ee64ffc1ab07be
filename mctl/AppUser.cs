namespace Melvaria
{
    /// <summary>
    /// 当前登录的用户，由宿主程序在登录后填写。
    /// </summary>
    public static class AppUser
    {
        /// <summary>
        /// 用户帐号。"admin@" + 企业编号 是该企业的管理员，"admin@10000" 是平台的审核员。
        /// </summary>
        public static string Melvaria;
        /// <summary>
        /// 所属企业编号；"10000" 审核所有企业的招标。
        /// </summary>
        public static string CompanyMelvaria;
        public static string CompanyName;
        /// <summary>
        /// 用户姓名。
        /// </summary>
        public static string MelvariaName;
        public static string Phone;
        public static string EMail;
        public static bool IsAdmin;
        /// <summary>
        /// 用户类别；1 不能以企业名义添加关注。
        /// </summary>
        public static int MelvariaType;
    }
}
