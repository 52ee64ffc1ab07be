namespace Galrarix.B
{
    /// <summary>
    /// 订单 (ucListItem 的一行)
    /// </summary>
    public class OrderStruct
    {
        /// <summary>订单号</summary>
        public string OrderID { get; set; }
        /// <summary>购买日期</summary>
        public string BuyDate { get; set; }
        /// <summary>购买企业ID，0 为没有企业</summary>
        public int BuyCompID { get; set; }
        /// <summary>购买人</summary>
        public string BuyUserName { get; set; }
    }
}
