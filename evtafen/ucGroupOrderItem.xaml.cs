using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 分组排序项: one group in frmGroupOrder's list, linked to the items before and after it; its buttons move it
    /// up or down the list.
    /// </summary>
    public partial class ucGroupOrderItem : UserControl
    {
        public ucGroupOrderItem(ResourceGroupObj obj)
        {
            InitializeComponent();
            this.SourceObj = obj;
            this.txtName.Text = obj.Name;
        }

        public ResourceGroupObj SourceObj { get; private set; }

        public ucGroupOrderItem PreObj { get; set; }

        public ucGroupOrderItem NextObj { get; set; }

        public void SetPrebtnIsEnable(bool isEnable)
        {
            this.btnPre.IsEnabled = isEnable;
        }

        public void SetNextBtnIsEnable(bool isEnable)
        {
            this.btnNext.IsEnabled = isEnable;
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreObj != null)
            {
                Swap(this.PreObj, this);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (this.NextObj != null)
            {
                Swap(this, this.NextObj);
            }
        }

        /// <summary>
        /// first stands just before second; afterwards second stands before it.
        /// </summary>
        private static void Swap(ucGroupOrderItem first, ucGroupOrderItem second)
        {
            ItemsControl list = (ItemsControl)first.Parent;
            int index = list.Items.IndexOf(first);
            list.Items.RemoveAt(index);
            list.Items.Insert(index + 1, first);

            ucGroupOrderItem pre = first.PreObj;
            ucGroupOrderItem next = second.NextObj;
            second.PreObj = pre;
            if (pre != null) pre.NextObj = second;
            second.NextObj = first;
            first.PreObj = second;
            first.NextObj = next;
            if (next != null) next.PreObj = first;
            foreach (ucGroupOrderItem item in new[] { first, second })
            {
                item.SetPrebtnIsEnable(item.PreObj != null);
                item.SetNextBtnIsEnable(item.NextObj != null);
            }
        }
    }
}
