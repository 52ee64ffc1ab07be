using System;

namespace Galrarix.B
{
    /// <summary>
    /// 用户状态
    /// </summary>
    [Serializable]
    public class UserObj : BaseLeaf
    {
        /// <summary>
        /// 用户好友分类
        /// </summary>
        public int FriendGroupID { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// 用户组织结构分类
        /// </summary>
        public int OrgGroupID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// RealName, NickName, PublicName and MelvariaNumber feed the fallback chain in ViewName.
        /// </summary>
        public string RealName { get; set; }

        public string NickName { get; set; }

        public string PublicName { get; set; }

        public string MelvariaNumber { get; set; }

        #region 来自补充信息

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// 用户类型 ,0游客，1自然人，2企业
        /// </summary>
        public int UserType { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Hides the base Level, like CompanyObj does. Access through BaseLeaf sees the base
        /// member.
        /// </summary>
        public new EnumClass Level { get; set; }

        #endregion

        /// <summary>
        /// Priority order: Memo first. For users in the logged-in company: RealName, then NickName,
        /// then MelvariaNumber. For everyone else: PublicName, then NickName, then MelvariaNumber.
        /// </summary>
        public override string ViewName
        {
            get
            {
                // Starts empty, but every branch assigns it. MelvariaNumber is the last fallback and
                // may itself be null.
                string train = "";
                if (!string.IsNullOrEmpty(Memo))
                {
                    train = Memo;
                }
                else if (UserConfig.LoginCompanyID == this.GroupID)
                {
                    if (!string.IsNullOrEmpty(this.RealName))
                    {
                        train = this.RealName;
                    }
                    else if (!string.IsNullOrEmpty(this.NickName))
                    {
                        train = this.NickName;
                    }
                    else
                    {
                        train = this.MelvariaNumber;
                    }
                }
                else if (!string.IsNullOrEmpty(this.PublicName))
                {
                    train = this.PublicName;
                }
                else if (!string.IsNullOrEmpty(this.NickName))
                {
                    train = this.NickName;
                }
                else
                {
                    train = this.MelvariaNumber;
                }
                return train;

            }
        }
    }
}
