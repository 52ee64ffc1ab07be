using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galrarix.Wpf.Controls;

namespace Galrarix.B.controls
{
    /// <summary>
    /// 主面板的搜索结果：名称含关键字的好友与资源企业；搜索框得到焦点而未输入时列出最近联系人
    /// </summary>
    internal class ucMainSearch : TreeViewEx
    {
        public void BindSearch(string text)
        {
            Task.Factory.StartNew(() =>
            {
                List<BaseLeaf> list = new List<BaseLeaf>();
                try
                {
                    foreach (BaseLeaf leaf in (MyResource.GetFriendList(false) ?? new List<BaseLeaf>()).Concat(MyResource.GetCompanyList(false) ?? new List<BaseLeaf>()))
                    {
                        if ((leaf.ViewName ?? "").Contains(text))
                            list.Add(leaf);
                    }
                }
                catch (Exception)
                {
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Items.Clear();
                    BindSourceByNoGroup(list, false);
                }));
            });
        }

        public void BindRecent()
        {
            Items.Clear();
            BindSourceByNoGroup(RecentLink.GetList(10), false);
        }
    }
}
