using System.Collections.Generic;

namespace Galrarix.B.Support
{
    /// <summary>
    /// 建模需求的附件（随 SupportModelObj 提交）
    /// </summary>
    public class SupportAttachObj
    {
        public string AttachName { get; set; }

        /// <summary>
        /// 如 "3.00M"
        /// </summary>
        public string AttachSize { get; set; }

        /// <summary>
        /// 扩展名，不带点
        /// </summary>
        public string AttachType { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>
            {
                { "AttachName", AttachName },
                { "AttachSize", AttachSize },
                { "AttachType", AttachType }
            };
        }
    }
}
