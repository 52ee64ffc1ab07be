/*
 * Shows a welcome panel for one company. A background task fetches the company record and its
 * public users. It then goes back to the UI thread to fill two text blocks and to add one link per
 * user, which starts a chat with that user.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// ucChatMainWelcome.xaml 的交互逻辑
    /// </summary>
    public partial class ucChatMainWelcome : UserControl
    {
        public ucChatMainWelcome(int compId)
        {
            this.InitializeComponent();
            // Loading runs on the thread pool so the constructor returns at once; every control
            // update goes back through Dispatcher.Invoke.
            System.Threading.Tasks.Task.Factory.StartNew(() => { LoadCompInfo(compId); });
        }

        private void LoadCompInfo(int compId)
        {
            try
            {
                CompanyObj comp = Company.GetInfo(compId, DataLevel.Level2);
                if (comp == null)
                {
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.txtCompName.Text = "欢迎来到" + comp.Name + "，愿竭诚为您服务！";
                    this.txtCompMemo.Text = "本公司产品主要应用于：" + comp.AppArea;
                }));

                List<Galrarix.BaseLeaf> listuser = User.GetPublicList(compId);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var leaf in listuser)
                    {
                        LinkLabel link = new LinkLabel() { Content = leaf.ViewName };
                        link.Click += (c, e) =>
                        {
                            // Each handler captures its own leaf, because a foreach variable is
                            // fresh on every pass.
                            ChatUtility.StartChat(leaf.ID, compId);
                        };
                        links.Children.Add(link);
                    }
                }));
            }
            catch (Exception) { }
        }
    }
}
