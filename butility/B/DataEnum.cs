namespace Galrarix.B
{
    /// <summary>
    /// 组等级
    /// </summary>
    public enum GroupLevel
    {
        /// <summary>
        /// 系统
        /// </summary>
        System = 0,
        /// <summary>
        /// 企业级
        /// </summary>
        Company = 1,
        /// <summary>
        /// 个人
        /// </summary>
        Personal = 2

    }

    /// <summary>
    /// 叶节点的Level
    /// </summary>
    public enum LeafLevel
    {
        /// <summary>
        /// The members number 0, 1 and 2 in the order listed, so reordering them changes stored or
        /// compared values.
        /// </summary>
        NoModelAndProduct = 0, HaveProductOnly, HaveModelAndProduct
    }

    /// <summary>
    /// 消息方向
    /// </summary>
    public enum MessageDirect
    {
        /// <summary>
        /// 自己发送
        /// </summary>
        Go = 0,
        /// <summary>
        /// 对方发送
        /// </summary>
        Come = 1
    }


    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 文字消息
        /// </summary>
        Text = 0,
        /// <summary>
        /// 窗口抖动
        /// </summary>
        Shake = 1,
        /// <summary>
        /// 文件发送
        /// </summary>
        File = 2,
        /// <summary>
        /// 发送文件取消
        /// </summary>
        FileCancel = 3,

        /// <summary>
        /// The numeric values are single digits, in line with the one-character MsgType column in
        /// md_message.
        /// </summary>
        SupportModel = 4
    }

    /// <summary>
    /// 窗体隐藏方式
    /// </summary>
    public enum HideType
    {
        /// <summary>
        /// These take 0 to 3 in the order listed; NO, meaning not hidden, is 3.
        /// </summary>
        Top,
        Left,
        Right,
        NO
    }

    /// <summary>
    /// Values start at 0, so Level1 is 0 and Level4 is 3.
    /// </summary>
    public enum DataLevel
    {
        /// <summary>
        /// 第1级数据
        /// </summary>
        Level1 = 0,

        /// <summary>
        /// 第2级数据
        /// </summary>
        Level2 = 1,

        /// <summary>
        /// 第3级数据
        /// </summary>
        Level3 = 2,

        /// <summary>
        /// 第4级数据 实时数据是第4级数据,只有它可以取得期权，期货，外汇的数据
        /// </summary>
        Level4 = 3
    }
}
