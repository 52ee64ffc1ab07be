/*
 * Holds one logged-in user's record as plain settable properties with no logic; ID is the record's
 * own row number, separate from UserID.
 */
using System;
using Galrarix;

namespace Galrarix.B
{
    /// <summary>
    /// 已登录用户
    /// </summary>
    public class LoginedUserObj
    {
        /// <summary>
        /// 自增列
        /// </summary>
        public int ID { set; get; }
        public int CompID { set; get; }
        public int UserID { set; get; }
        public string NickName { set; get; }
        public string Melvaria { set; get; }
        public int LoginType { set; get; }
        public DateTime UpdateTime { set; get; }
        public string DataPath { set; get; }
        public int UserType { set; get; }
    }
}
