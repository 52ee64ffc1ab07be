namespace Galrarix.B.model
{
    /// <summary>
    /// 资源分组 as frmFriendGroup adds or edits it.
    /// </summary>
    public class MyResGroupObj
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int ParentID { get; set; }

        /// <summary>
        /// 分组类型
        /// </summary>
        public int GroupType { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public int ItemType { get; set; }

        public int CompID { get; set; }

        /// <summary>
        /// 创建人 (user id)
        /// </summary>
        public string CreateUser { get; set; }
    }
}
