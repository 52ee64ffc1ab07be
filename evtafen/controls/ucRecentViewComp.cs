using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galrarix.Wpf.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 最近浏览的企业（Company.GetRecentViewList）；第一次显示时加载
    /// </summary>
    internal class ucRecentViewComp : TreeViewEx, IScrollPanelItem
    {
        bool IsBound;

        public void ScrollToView()
        {
            if (IsBound || UserConfig.LoginUserID <= 0)
                return;
            IsBound = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<BaseLeaf> list = Company.GetRecentViewList();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (list != null)
                            BindSourceByNoGroup(list, false);
                    }));
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
