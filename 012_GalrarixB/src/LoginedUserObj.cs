/*
 * Holds the state of a logged-in user as settable properties with no logic, and nothing here
 * checks or links the values.
 */
using System;

namespace Galrarix.B
{
    /// <summary>
    /// 登录状态对象
    /// </summary>
    public class LoginedUserObj
    {
        public int ID { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>
        public int CompID { get; set; }

        public int UserID { get; set; }

        public string NickName { get; set; }

        public string Melvaria { get; set; }

        public int LoginType { get; set; }

        /// <summary>
        /// This stays DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime UpdateTime { get; set; }

        public string DataPath { get; set; }

        public int UserType { get; set; }
    }
}
