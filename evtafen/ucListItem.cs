/*
 * Shows one order as a list row: the order constructor starts a background thread that fills in
 * the order number, buy time and buyer text, sending each UI write through the Dispatcher. When a
 * company is looked up, it is kept in a field so that clicking the buyer text can open its company
 * card. Clicking the order number opens an order page.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Galrarix;
using System.Threading;

namespace Galrarix.B
{
    /// <summary>
    /// ucListItem.xaml 的交互逻辑
    /// </summary>
    public partial class ucListItem : UserControl
    {
        /// <summary>
        /// Set only by LoadData when the buyer company ID is nonzero; otherwise it stays null and
        /// the buyer click does nothing.
        /// </summary>
        private CompanyObj compobj = null;

        public ucListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="order">订单对象</param>
        public ucListItem(OrderStruct order)
        {
            InitializeComponent();
            // The company lookup runs off the UI thread, and the order is passed in as the
            // thread's start argument.
            Thread thread_loaddata = new Thread(new ParameterizedThreadStart(LoadData));
            thread_loaddata.Start(order);
        }

        /// <summary>
        /// 多线程加载数据
        /// </summary>
        private void LoadData(object objorder)
        {
            OrderStruct order = objorder as OrderStruct;
            this.Dispatcher.Invoke(new Action(delegate
            {
                txtOrder.Text = order.OrderID;
                txtBuyTime.Text = order.BuyDate;
            }
            ), null);

            // A zero company ID skips the lookup and shows only the user name.
            if (order.BuyCompID != 0)
            {
                compobj = Company.GetInfo(order.BuyCompID, DataLevel.Level1);

                this.Dispatcher.Invoke(new Action(delegate
                {
                    if (compobj != null)
                    {
                        txtBuyComp.Text = compobj.Name + "--" + order.BuyUserName;
                    }
                    else
                    {
                        txtBuyComp.Text = order.BuyUserName;
                    }
                }
                ), null);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    txtBuyComp.Text = order.BuyUserName;
                }
                ), null);
            }
        }

        private void txtOrder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Appends the displayed text, which holds the order ID only after LoadData has set it.
            AppUtility.JumpAutoLoginUrl(InterfaceUrl.IOrderUrl + txtOrder.Text);
        }

        private void txtBuyComp_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (compobj != null)
            {
                // The company card prefers the domain and uses MelvariaNumber only when the domain is
                // empty.
                if (compobj.Domain != "")
                    Card.ShowCompanyBigCard(compobj.Domain);
                else
                    Card.ShowCompanyBigCard(compobj.MelvariaNumber);
            }
        }
    }
}
