/*
 * Hosts the plugin panel. On construction it builds a clickable ImageButton for every plugin and
 * places the ones whose GUID is one of four fixed keys into lbPluginBox. A background task then
 * rebuilds the group list in statckPlugin from PluginGroup storage. Work that runs off the UI
 * thread sends each change to the stack panel through Dispatcher.Invoke. Static CommonDeleteEvent
 * events drive later changes: a new group is appended, and a rebind or a user change rebuilds all
 * groups. Plugin buttons start their plugin through PluginOper.Run, and the toolbar buttons add a
 * group, open plugin management or start mdfix.exe elevated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using System.Threading;
using System.Threading.Tasks;
using Galrarix.B;

namespace Galrarix.B
{
    /// <summary>
    /// UC_PluginMain.xaml 的交互逻辑
    /// </summary>
    public partial class ucPluginMain : UserControl
    {
        /// <summary>
        /// Filled with the same four keys that InitData passes to AddFixPlugin.
        /// </summary>
        List<string> LockGUID= new List<string>(); //固定的插件
        /// <summary>
        /// Holds one button per plugin returned by Plugin.GetAllPlugin. AddFixPlugin picks from
        /// this list by GUID, so the list must be filled before those calls.
        /// </summary>
        List<ImageButton>  listFix = new List<ImageButton>();
        public ucPluginMain()
        {
            InitializeComponent();
            // Shares the group stack panel with PluginOper through a static field.
            PluginOper.panelold = statckPlugin;
            Plugin.InitializeFixedPlugin();
            InitLockGUID();
            // In the designer, plugin and group data are not loaded, so the control renders empty.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitData();
            }
            // Subscribed after the initial load. These static events hold a reference to this
            // control for as long as it stays subscribed.
            CommonDeleteEvent.SetChangePluginGroup += CommonDeleteEvent_SetChangePluginGroup;
            CommonDeleteEvent.SetChangeCurrUser += CommonDeleteEvent_SetChangeCurrUser;
            CommonDeleteEvent.SetChangeReBindPluginGroup += CommonDeleteEvent_SetChangeReBindPluginGroup;
            CommonDeleteEvent.SetUpdatePluginImageButtonBySoftKey += CommonDeleteEvent_SetUpdatePluginImageButtonBySoftKey;
        }
        private void checkUpdatePluginImageButton()
        {
            // Never returns. Each pass refreshes and then sleeps 28,800,000 ms, which is eight
            // hours, so the calling thread is blocked for good.
            while (true)
            {
                updatePluginImageButton();
                System.Threading.Thread.Sleep(28800000);
            }
        }
        private void updatePluginImageButton(string softKey = null)
        {
            // The update check runs on the calling thread. Only the walk over the buttons is sent
            // to the UI thread, because it reads WPF children.
            List<PluginUpdateObj> listPluginUpdateObj = Plugin.CheckPluginUpdate();
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (listPluginUpdateObj != null)
                {
                    // Walks every group in the stack panel and every ImageButton in its list box.
                    // It matches each button's PluginObj GUID against the SoftKey of the update
                    // entries.
                    foreach (var item in statckPlugin.Children)
                    {
                        ucPluginGroup pg = item as ucPluginGroup;
                        if (pg != null)
                        {
                            foreach (var listboxitem in pg.listbox_plugin.Items)
                            {
                                ImageButton img = listboxitem as ImageButton;
                                if (img != null)
                                {
                                    PluginObj plugin = img.Tag as PluginObj;
                                    if (plugin != null)
                                    {
                                        PluginUpdateObj checkPluginUpdateObj = listPluginUpdateObj.Find(x => x.SoftKey == plugin.GUID);
                                        if (checkPluginUpdateObj != null && checkPluginUpdateObj.IsUpdate)
                                        {
                                        }
                                        foreach (PluginUpdateObj item2 in listPluginUpdateObj)
                                        {
                                            if (item2.SoftKey == plugin.GUID && item2.IsUpdate)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }

        private void CommonDeleteEvent_SetUpdatePluginImageButtonBySoftKey(string softKey)
        {
            // Runs on a pool thread so that Plugin.CheckPluginUpdate does not run on the thread
            // that raised the event.
            Task.Factory.StartNew(() =>
            {
                updatePluginImageButton(softKey);
            });
        }
        private void CommonDeleteEvent_SetChangeReBindPluginGroup()
        {
            // InitializeGroup reads group storage off the UI thread and sends each panel change to
            // the UI thread itself.
            Task.Factory.StartNew(() =>
            {
                InitializeGroup();
            });
        }

        // 用户登录取消
        private void CommonDeleteEvent_SetChangeCurrUser()
        {
            // Clears the old user's groups right away; the background rebuild clears again before
            // adding.
            statckPlugin.Children.Clear();
            Task.Factory.StartNew(() =>
            {
                InitializeGroup();
            });
        }
        /// <summary>
        /// 修改分组信息时，分组名称是保存 
        /// </summary>
        /// <param name="pluginobj">分组obj</param>
        /// <param name="type">操作类型</param>
        private void CommonDeleteEvent_SetChangePluginGroup(object pluginobj, ActionType type)
        {
            // Only additions are handled, and other action types leave the panel unchanged.
            // AddGroup touches WPF children on the raising thread, so this event must be raised on
            // the UI thread.
            if (type == ActionType.Add)
            {
                //重新加载分组数据
                AddGroup(pluginobj as PluginGroupObj);
            }
        }
        void InitLockGUID()
        {
            LockGUID.Add("0101");
            LockGUID.Add("0108");
            LockGUID.Add("0109");
            LockGUID.Add("0501");
        }
        public void InitData()
        {
            // Each PluginObj is kept in Tag for the click handler and the GUID lookup. Icon must
            // be a System.Drawing.Bitmap or the cast throws.
            List<PluginObj> listplugin = Plugin.GetAllPlugin();
            if (listplugin != null)
            {
                for (int i = 0; i < listplugin.Count; i++)
                {
                    PluginObj i1 = listplugin[i];
                    ImageButton ibtn = new ImageButton();
                    ibtn.IconUrl = ImageSourceHelper.GetImageSourceByBitmap((System.Drawing.Bitmap)i1.Icon);
                    ibtn.Style = this.Resources["styleplugin"] as Style;

                    ibtn.Text = i1.Name;
                    ibtn.Tag = i1;
                    ibtn.Click += ImageBtn_Click;
                    listFix.Add(ibtn);
                }
            }
            // Fixed plugins appear in lbPluginBox in this call order, not in the order
            // GetAllPlugin returned them. A GUID with no matching plugin adds nothing.
            AddFixPlugin("0101");
            AddFixPlugin("0108");
            AddFixPlugin("0109");
            AddFixPlugin("0501");

            Task.Factory.StartNew(() =>
            {
                InitializeGroup();
            });
        }
        void AddFixPlugin(string guid)
        {
            // Every button with a matching GUID is added, so duplicate GUIDs give duplicate
            // entries.
            foreach (var item in listFix)
            {
                if (((PluginObj)item.Tag).GUID == guid)
                {
                    lbPluginBox.Items.Add(item);
                }
            }
        }
        void InitializeGroup()
        {
            // Clears on the UI thread first, so a rebuild never appends to an old list.
            this.Dispatcher.Invoke(new Action(() =>
            {
                statckPlugin.Children.Clear();
            }));
            List<PluginGroupObj> listPluginGroup = PluginGroup.GetAllGroup();
            // With no groups stored, one default group named 我的工具 with SortID 1 is created.
            // Otherwise, when none is marked default, SetDefaultGroup(0) is applied.
            if (listPluginGroup == null || listPluginGroup.Count == 0)  // 添加一个默认的分组信息 如果分组数据为空
            {
                PluginGroup.AddGroup(new PluginGroupObj() { SortID = 1, GroupName = "我的工具", IsDefaultGroup = true });
            }
            else if (PluginGroup.IsExistsDefalutGroup() == null)    //不存默认分组时，将第一个设为默认的分组
            {
                PluginGroup.SetDefaultGroup(0);
                PluginGroup.IsExistsDefalutGroup();
            }

            // Reloaded because either branch above may have changed the stored groups.
            listPluginGroup = PluginGroup.GetAllGroup();
            Plugin.SetHasToolInDefaultGroup();  //有“插件管理”的插件，默认加入到默认的分组中
            foreach (PluginGroupObj item in listPluginGroup)
            {
                // Each group gets its own Invoke and is added in the order GetAllGroup returns.
                this.Dispatcher.Invoke(new Action(() =>
                {                    
                    ucPluginGroup pluginGroup = new ucPluginGroup();
                    pluginGroup.Tag = item;
                    pluginGroup.PluginGroupID = item.ID;
                    pluginGroup.IsDefaultGroup = item.IsDefaultGroup;
                    pluginGroup.PluginGroupName = item.GroupName;
                    statckPlugin.Children.Add(pluginGroup);
                }));
            }

            this.Dispatcher.Invoke(new Action(() =>
        {
            // Only the first group is expanded. The cast assumes the first child of the stack
            // panel is a ucPluginGroup.
            if (statckPlugin.Children.Count > 0)
            {
                ((ucPluginGroup)statckPlugin.Children[0]).exp_plugingroup.IsExpanded = true;
            }
        }));
        }
        private void ImageBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new PluginOper is created for each click. The PluginObj stored in Tag by InitData
            // chooses which plugin runs.
            PluginOper p = new PluginOper();
            PluginObj obj = (PluginObj)(((ImageButton)sender).Tag);
            p.Run(obj);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The new-plugin check runs on a pool thread each time the control is loaded.
            Task.Factory.StartNew(() =>
                {
                    PluginOper p = new PluginOper();
                    p.CheckNewPlugin();
                });
        }
        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="pgroup"></param>
        void AddGroup(PluginGroupObj pgroup)
        {
            // Used for groups added after startup. Unlike InitializeGroup, it runs on the caller's
            // thread, marks the group as non-default and appends it at the end of the stack panel.
            ucPluginGroup pluginGroup = new ucPluginGroup();
            pluginGroup.Tag = pgroup;
            pluginGroup.PluginGroupID = pgroup.ID;
            pluginGroup.PluginGroupName = pgroup.GroupName;
            pluginGroup.IsDefaultGroup = false;
            statckPlugin.Children.Add(pluginGroup);
        }
        private void btnNewGroup_Click(object sender, RoutedEventArgs e)
        {
            //添加工具分组，弹出命名对话框
            frmChangeName frm = new frmChangeName(frmChangeName.OpType.Plugin, "");
            frm.Owner = Window.GetWindow(this);
            var ret = frm.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true creates the group, so
            // cancelling or closing the dialog does nothing.
            if (ret.HasValue && ret.Value == true)
            {
                string str = frm.returnname;
                PluginGroupObj p = new PluginGroupObj();
                p.GroupName = str;
                // AddGroup returns a negative ID when a group with this name already exists. The
                // SortID is set before the insert, so the new group is stored after the others.
                p.SortID =  PluginGroup.GetGroupMaxSortID() + 1;
                p.ID = PluginGroup.AddGroup(p);
                if (p.ID < 0)
                {
                    Galrarix.MessageBoxEx.Show("该分组已存在,请重新添加!", "添加分组");
                }
                else
                {
                    // The new group is added to the panel by raising the event rather than by
                    // calling AddGroup here, so every subscriber sees it, this control included.
                    CommonDeleteEvent.ESetChangePluginGroup(p, ActionType.Add);
                }

            }
        }
        //管理插件菜单，下载的插件在此管理
        private void btnToolDown_Click(object sender, RoutedEventArgs e)
        {
            //弹出插件管理的对话框窗口
            SingleWindowHelper.Show(new frmPluginMain());
        }

        private void llReg_Click(object sender, RoutedEventArgs e)
        {
            //以管理员身份运行
            System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo();
            // StartupPath is joined without a separator, so it must end with one.
            process.FileName = MdUtility.StartupPath + "mdfix.exe";
            // The runas verb asks Windows for elevation. If the user declines the prompt,
            // Process.Start throws Win32Exception, which is caught below so nothing happens.
            process.Verb = "runas";
            //注册插件
            try
            {
                System.Diagnostics.Process.Start(process);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
    }
}
