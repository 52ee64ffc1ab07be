using System;

namespace Galrarix.B
{
    /// <summary>
    /// 资源来源
    /// </summary>
    public enum ResourceGroupKint
    {
        /// <summary>
        /// 公司类组织架构和好友列表
        /// </summary>
        EnterpriseClass = 0,

        /// <summary>
        /// 个人类组织架构和好友列表
        /// </summary>
        PersonalClass
    }

    /// <summary>
    /// 资源管理类，资源组，包括自建分组
    /// </summary>
    [Serializable]
    public class ResourceGroupObj
        : BaseGroup
    {
        /// <summary>
        /// 资源管理：0：企业 1：个人
        /// </summary>
        public ResourceGroupKint GroupKint { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int OrderID { get; set; }
    }
}
