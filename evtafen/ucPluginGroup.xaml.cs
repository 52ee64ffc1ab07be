/*
 * Shows one plugin group as an expander whose list box holds one image button per plugin in that
 * group, loaded through Plugin.GetPluginByGroupID. All group controls sit as siblings in the
 * StackPanel held by PluginOper.panelold, and several handlers walk that panel to find another
 * group by PluginGroupID and edit its pluginlist directly. Each change is first saved through
 * Plugin or PluginGroup and then announced through CommonDeleteEvent; this control also listens to
 * plugin change events to add or remove its own buttons. Context menus move plugins between
 * groups, reorder groups, and add, rename, delete or make a group the default.
 */
using Galrarix.B;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Galrarix.B
{
    /// <summary>
    /// 显示插件分组的用户控件
    /// </summary>
    public partial class ucPluginGroup : UserControl
    {
        public ucPluginGroup()
        {
            InitializeComponent();
            // Re-raises each preview wheel event as a MouseWheel event on the list box itself, so
            // it bubbles up from the list box to the controls that contain it.
            listbox_plugin.PreviewMouseWheel += new MouseWheelEventHandler(Listbox_plugin_PreviewMouseWheel);

            //插件发生变化的事件
            CommonDeleteEvent.SetChangePlugin += new CommonDeleteEvent.ChangePlugin(CommonDeleteEvent_SetChangePlugin);
            // Both move items share the GroupMove handler, which picks the direction by the item's
            // Name, so these names must match the switch cases there.
            MenuItem itemup = new MenuItem() { Header = "上移", Name = "itemup" };
            itemup.Click += new RoutedEventHandler(GroupMove);
            contextMove.Items.Add(itemup);
            MenuItem itemdown = new MenuItem() { Header = "下移",Name="itemdown" };
            itemdown.Click += new RoutedEventHandler(GroupMove);
            contextMove.Items.Add(itemdown);

            // The style becomes the ListBoxItem container style, so every item gets the Drop
            // handler; the helper is built on the same style, and its instance is not kept. Any
            // exception here is swallowed, and the list is then left without the drop setter.
            try
            {
                Style style = new Style(typeof(ListBoxItem));
                listbox_plugin.ItemContainerStyle = style;
                style.Setters.Add(new EventSetter(ListBoxItem.DropEvent, new DragEventHandler(listbox_plugin_Drop)));
                CustomDragDropHelper customHelper = new CustomDragDropHelper(style);
            }
            catch (Exception)
            {
                
            }
        }

        private void Listbox_plugin_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The new arguments copy the device, timestamp and delta of the original event, and
            // the source is set to the list box that received it.
            MouseWheelEventArgs eventarg =
                 new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventarg.RoutedEvent = UIElement.MouseWheelEvent;
            eventarg.Source = sender;
            listbox_plugin.RaiseEvent(eventarg);
        }

        /// <summary>
        /// 分组上移、下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GroupMove(object sender, RoutedEventArgs e)
        {
            // Reopens the move menu to the right of this group after a click, so the user can move
            // the same group several steps in a row.
            contextMove.PlacementTarget = this;
            contextMove.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            contextMove.IsOpen = true;
            string menuname = (sender as MenuItem).Name;
            switch (menuname)
            {
                case "itemup":
                    MoveGroup("up");
                    break;
                case "itemdown":
                    MoveGroup("down");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Swaps this group with its neighbour in the parent StackPanel and swaps their SortID
        /// values. Index 0 can never move, and index 1 cannot move up, so the top row stays fixed.
        /// Example: with children [default, A, B], moving B (index 2) up puts it at index 1, and A
        /// shifts to index 2.
        /// </summary>
        private void MoveGroup(string upordown)
        {
            StackPanel panel = this.Parent as StackPanel;
            if (panel.Children.Count <= 1)
                return;
            PluginGroupObj previous = null;
            PluginGroupObj current = null;
            int tem = 0;
            if (upordown == "up")
            {
                //检查是否可上移
                int index = panel.Children.IndexOf(this);
                //默认情况下第二行是不可动的
                if (index <= 1)
                    return;
                 // The neighbour must be a ucPluginGroup whose Tag is a PluginGroupObj; if either
                 // Tag is not, the method returns before anything changes.
                 previous = ((panel.Children[index - 1] as ucPluginGroup).Tag as PluginGroupObj);
                 current = this.Tag as PluginGroupObj; 

                if (current == null || previous == null)
                    return;
                //交换位置数据
                panel.Children.RemoveAt(index);
                // Removing first and then inserting at index - 1 places this control directly
                // above the neighbour it swaps with.
                panel.Children.Insert(index - 1, this);
            }
            else
            {
                //检查是否可下移
                int index = panel.Children.IndexOf(this);
                //最后一行不可动
                if (index == 0 || index == panel.Children.Count - 1)
                    return;
                 // In the down case, "previous" holds the group below, so the SortID swap after
                 // the branch works the same way for both directions.
                 current = this.Tag as PluginGroupObj;  
                 previous = ((panel.Children[index + 1] as ucPluginGroup).Tag as PluginGroupObj);
                if (current == null || previous == null)
                    return;
                //交换位置数据
                panel.Children.RemoveAt(index);
                panel.Children.Insert(index + 1, this);
            }
            //交换sortid值
             tem = previous.SortID;
            previous.SortID = current.SortID;
            current.SortID = tem;
            PluginGroup.UpdateGroupSort(previous);
            PluginGroup.UpdateGroupSort(current);
            //通知重新绑定工具
            CommonDeleteEvent.ESetChangePluginGroup("", ActionType.ActionCustom);
        }

        /// <summary>
        /// Builds the move menu, stores the group ID on the list box, sets the header (bold for the
        /// default group) and creates one button per stored plugin. If the query returns null,
        /// ItemsSource stays unset; later handlers bind it when their first button is added.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializePluginMenu();
            listbox_plugin.Tag = PluginGroupID;
            pluginmenu.Opened += new RoutedEventHandler(Pluginmenu_Opened);
            exp_plugingroup.Header = PluginGroupName;
            exp_plugingroup.FontWeight = IsDefaultGroup ? FontWeights.Bold : FontWeights.Normal;
            exp_plugingroup.ToolTip = IsDefaultGroup ? PluginGroupName + "(启用的插件将会在默认分组)" : PluginGroupName;
            List<PluginObj> lst = Plugin.GetPluginByGroupID(PluginGroupID);
            if (lst == null)
                return;
            foreach (PluginObj item in lst)
            {
                ImageButton icon = new ImageButton();
                // Icon is cast to System.Drawing.Bitmap, so the helper receives a Bitmap.
                icon.IconUrl = ImageSourceHelper.GetImageSourceByBitmap((System.Drawing.Bitmap)item.Icon);
                icon.ViewStyle = ViewStyle.ImageTop;
                icon.HorizontalContentAlignment = HorizontalAlignment.Center;
                // Icons are 43 high inside buttons sized by the 55 × 68 fields.
                icon.IconHeight = 43;
                icon.Width = ImageButtonWidth;
                icon.Height = ImageButtonHeight;
                icon.Text = item.Name;
                icon.Tag = item;
                icon.Margin = new Thickness(1, 1, 1, 1);
                icon.Cursor = Cursors.Hand;
                // All buttons share one context menu; Childitem_Click recovers the clicked button
                // through the menu's PlacementTarget.
                icon.ContextMenu = this.pluginmenu;
                icon.Click += new RoutedEventHandler(ImageBtn_Click);
                pluginlist.Add(icon);
            }
            listbox_plugin.ItemsSource = pluginlist;
        }

        /// <summary>
        /// 插件UI之间拖放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listbox_plugin_Drop(object sender, DragEventArgs e)
        {
            // The outer try swallows any failure during the drop, so a failed drop leaves both
            // groups unchanged on screen.
            try
            {
                ImageButton dragbtn = null;
                try
                {
                    // The drag data is expected to be a ContentPresenter whose Content is the
                    // dragged ImageButton; any other shape leaves dragbtn null, and the method
                    // returns.
                    dragbtn = (e.Data.GetData(typeof(UIElement)) as ContentPresenter).Content as ImageButton;
                }
                catch (Exception)
                {

                }
                if (dragbtn == null)
                    return;
                // The items are the ImageButtons themselves, so the target ListBoxItem's
                // DataContext is the button it was dropped on.
                ImageButton dropbtn = (sender as ListBoxItem).DataContext as ImageButton;
                string guid = (dragbtn.Tag as PluginObj).GUID;
                PluginObj dragplugin = dragbtn.Tag as PluginObj;
                PluginObj dragplugin2 = dropbtn.Tag as PluginObj;
                //如果是拖拽到本组的
                if (dragplugin2.PGroupID == dragplugin.PGroupID)
                {
                    Plugin.SaveLoactionChangeByGroup(dragplugin2.SortID, dragplugin.GUID, dragplugin2.PGroupID);
                    SetGroupReBindData(dragplugin2.PGroupID);
                    CommonDeleteEvent.ESetChangePlugin(dragplugin, ActionType.ActionCustom);
                }
                else
                {
                    // Across groups, the two plugins swap both group and SortID. Example: dragged
                    // (group 1, sort 5) onto target (group 2, sort 2) gives dragged (2, 2) and
                    // target (1, 5). Both are saved, and both groups are rebound.
                    int groupid = dragplugin.PGroupID;
                    int sortid = dragplugin.SortID;
                    dragplugin.SortID = dragplugin2.SortID;
                    dragplugin.PGroupID = dragplugin2.PGroupID;
                    dragplugin2.SortID = sortid;
                    dragplugin2.PGroupID = groupid;
                    Plugin.UpdatePlugin(dragplugin);
                    Plugin.UpdatePlugin(dragplugin2);
                    SetGroupReBindData(dragplugin2.PGroupID);
                    SetGroupReBindData(dragplugin.PGroupID);
                    CommonDeleteEvent.ESetChangePlugin(dragplugin, ActionType.ActionCustom);
                    CommonDeleteEvent.ESetChangePlugin(dragplugin2, ActionType.ActionCustom);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Rebuilds a single "移动插件至" item with one child per group from PluginGroup.GetAllGroup,
        /// each tagged with its PluginGroupObj. It clears the old items first so repeated calls
        /// from Pluginmenu_Opened do not add duplicates.
        /// </summary>
        void InitializePluginMenu()
        {
            if (pluginmenu == null)
            {
                pluginmenu = new ContextMenu();
            }
            else
                pluginmenu.Items.Clear();
            MenuItem item = new MenuItem() { Header = "移动插件至" };
            List<PluginGroupObj> lst = PluginGroup.GetAllGroup();
            for (int i = 0; i < lst.Count; i++)
            {
                MenuItem childitem = new MenuItem() { Header = lst[i].GroupName,Tag=lst[i]};
                childitem.Click += new RoutedEventHandler(Childitem_Click);
                item.Items.Add(childitem);
            }
            pluginmenu.Items.Add(item);
        }

        /// <summary>
        /// 移动插件工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Childitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Goes from the group item to the parent "move" item, then to the ContextMenu and
                // its PlacementTarget, relying on the two-level menu built in
                // InitializePluginMenu.
                ImageButton image = (((sender as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget as ImageButton;
                PluginObj plugin = image.Tag as PluginObj;
                ucPluginGroup oldgroup = null;
                ucPluginGroup newgroup = null;
                PluginGroupObj groupobj = (sender as MenuItem).Tag as PluginGroupObj;
                //如果移动自己,则不从新绑定
                if (groupobj.ID == plugin.PGroupID)
                    return;
                // Finds the source and target group controls in the shared panel by matching
                // PluginGroupID against the plugin's current group and the chosen group.
                for (int i = 0; i < panelold.Children.Count; i++)
                {
                    ucPluginGroup view = panelold.Children[i] as ucPluginGroup;
                    if (view.PluginGroupID == plugin.PGroupID)
                        oldgroup = view;
                    if (view.PluginGroupID == groupobj.ID)
                        newgroup = view;
                }
                plugin.PGroupID = groupobj.ID;
                // The plugin takes its new SortID from Plugin.GetGroupMaxSortID for the target
                // group.
                plugin.SortID = Plugin.GetGroupMaxSortID(plugin.PGroupID);
                // The on-screen lists change only if the update is saved; otherwise they stay as
                // they were.
                if (Plugin.UpdatePlugin(plugin))
                {
                    // The existing button object moves to the new list, keeping its Click handler
                    // and context menu, and its Tag holds the updated plugin.
                    oldgroup.pluginlist.Remove(image);
                    //修改了原分组和新分组通知绑定
                    CommonDeleteEvent.ESetChangePluginGroup(PluginGroup.GetGroupByID(oldgroup.PluginGroupID), ActionType.Update);
                    CommonDeleteEvent.ESetChangePluginGroup(PluginGroup.GetGroupByID(newgroup.PluginGroupID), ActionType.Update);


                    image.Tag = plugin;
                    newgroup.pluginlist.Add(image);
                    // A group loaded with no plugins may never have had ItemsSource set, so it is
                    // bound when the first button arrives.
                    if (newgroup.pluginlist.Count == 1)
                    {
                        newgroup.listbox_plugin.ItemsSource = newgroup.pluginlist;
                    }
                }

            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 通知插件改变
        /// </summary>
        /// <param name="pluginobj"></param>
        /// <param name="type"></param>
        void CommonDeleteEvent_SetChangePlugin(object pluginobj, ActionType type)
        {
            // Handles only Add and Delete, and only for plugins whose PGroupID is this group;
            // other action types, such as the ActionCustom sent after a drop, are ignored here.
            PluginObj plugin = pluginobj as PluginObj;
            switch (type)
            {
                case ActionType.Add:
                    //先判断是否是本组
                    if (plugin.PGroupID == this.PluginGroupID)
                    {
                        // Builds the button the same way as UserControl_Loaded and
                        // SetGroupReBindData, so icons look alike whichever path created them.
                        ImageButton icon = new ImageButton();
                        icon.IconUrl = ImageSourceHelper.GetImageSourceByBitmap((System.Drawing.Bitmap)plugin.Icon);
                        icon.ViewStyle = ViewStyle.ImageTop;
                        icon.HorizontalContentAlignment = HorizontalAlignment.Center;
                        icon.IconHeight = 43;
                        icon.Width = ImageButtonWidth;
                        icon.Height = ImageButtonHeight;
                        icon.Text = plugin.Name;
                        icon.Tag = plugin;
                        icon.Margin = new Thickness(1, 1, 1, 1);
                        icon.Cursor = Cursors.Hand;
                        icon.Click += new RoutedEventHandler(ImageBtn_Click);
                        icon.ContextMenu = this.pluginmenu;
                        pluginlist.Add(icon);
                        if (pluginlist.Count == 1)
                        {
                            listbox_plugin.ItemsSource = pluginlist;
                        }
                    }
                    break;
                case ActionType.Delete:
                    if (plugin.PGroupID == this.PluginGroupID)
                    {
                        // Buttons are matched by the GUID of the PluginObj in their Tag, not by
                        // object identity.
                        for (int i = 0; i < pluginlist.Count; i++)
                        {
                            ImageButton image = pluginlist[i];
                            if ((image.Tag as PluginObj).GUID == plugin.GUID)
                            {
                                pluginlist.Remove(image);
                            }
                        }
                    }
                    break;
            }
        }

        void Pluginmenu_Opened(object sender, RoutedEventArgs e)
        {
            // Rebuilding on every open keeps the target list in step with groups added, renamed or
            // deleted since the last open.
            InitializePluginMenu();
        }

        /// <summary>
        /// 插件键单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ImageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Runs the plugin through PluginOper.Run; when it returns false, the plugin's group is
            // reloaded from storage.
            PluginOper oper = new PluginOper();
            PluginObj plugin = (PluginObj)(sender as ImageButton).Tag;
            bool isDeletePlugin=oper.Run(plugin);

            if (!isDeletePlugin)
            {
                SetGroupReBindData(plugin.PGroupID);
            }
        }

        /// <summary>
        /// 重新绑定插件数据
        /// </summary>
        /// <param name="groupid"></param>
        void SetGroupReBindData(int groupid)
        {
            // Looks up the control for groupid in the shared panel, which may be another group,
            // then clears its list and refills it from storage. An empty or null result returns
            // right after the clear and leaves that group empty. New buttons use this control's
            // context menu and click handler.
            for (int i = 0; i < panelold.Children.Count; i++)
            {
                ucPluginGroup group = panelold.Children[i] as ucPluginGroup;
                if (group.PluginGroupID == groupid)
                {
                    group.pluginlist.Clear();
                    List<PluginObj> lst = Plugin.GetPluginByGroupID(groupid);
                    if (lst == null || lst.Count == 0)
                        return;
                    foreach (PluginObj item in lst)
                    {
                        ImageButton icon = new ImageButton();
                        icon.IconUrl = ImageSourceHelper.GetImageSourceByBitmap((System.Drawing.Bitmap)item.Icon);
                        icon.ViewStyle = ViewStyle.ImageTop;
                        icon.HorizontalContentAlignment = HorizontalAlignment.Center;
                        icon.IconHeight = 43;
                        icon.Width = ImageButtonWidth;
                        icon.Height = ImageButtonHeight;
                        icon.Text = item.Name;
                        icon.Tag = item;
                        icon.Margin = new Thickness(1, 1, 1, 1);
                        icon.Cursor = Cursors.Hand;
                        icon.ContextMenu = this.pluginmenu;
                        icon.Click += new RoutedEventHandler(ImageBtn_Click);
                        group.pluginlist.Add(icon);
                        //第一次绑定数据不会触发listbox加载事件
                        if (group.pluginlist.Count == 1)
                        {
                            group.listbox_plugin.ItemsSource = group.pluginlist;
                        }
                    }
                }
            }
        }

        //分组属性
        /// <summary>
        /// 分组ID
        /// </summary>
        public int PluginGroupID { get; set;}

        /// <summary>
        /// 分组名
        /// </summary>
        public string PluginGroupName { get; set; }

        /// <summary>
        /// 是否默认分组
        /// </summary>
        public bool IsDefaultGroup { get; set; }

        /// <summary>
        /// One menu instance serves every plugin button in this group, and InitializePluginMenu
        /// refills it.
        /// </summary>
        ContextMenu pluginmenu=new System.Windows.Controls.ContextMenu();
        ContextMenu contextMove = new ContextMenu();
        /// <summary>
        /// Bound as the list box ItemsSource; other group controls add and remove buttons in it
        /// directly.
        /// </summary>
        ObservableCollection<ImageButton> pluginlist = new ObservableCollection<ImageButton>();
        /// <summary>
        /// Read once when the type is initialized, so later changes to PluginOper.panelold do not
        /// reach it; menuDel_Click and menuDefault_Click read PluginOper.panelold directly.
        /// </summary>
        static StackPanel panelold = PluginOper.panelold;
        /// <summary>
        /// 图标宽度
        /// </summary>
        int ImageButtonWidth = 55;
        /// <summary>
        /// 图标高度
        /// </summary>
        int ImageButtonHeight = 68;


        /// <summary>
        /// Finds the default group control, keeping the last match in the panel. The right-click
        /// handler disables this item for the default group.
        /// </summary>
        private void menuDel_Click(object sender, RoutedEventArgs e)
        {
            var panel = PluginOper.panelold;
            ucPluginGroup group = null;
            for (int i = 0; i < panel.Children.Count; i++)
            {
                if ((panel.Children[i] as ucPluginGroup).IsDefaultGroup)
                {
                    group = panel.Children[i] as ucPluginGroup;
                }
            }
            if (pluginlist.Count > 0)
            {
                if (MessageBoxEx.Show(Window.GetWindow(this), "该分组包含工具,如果删除,工具将移动到默认分组中,是否删除？", "删除分组", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The loop has no increment: each pass saves, moves and removes the button at
                    // index 0, and it ends when the list is empty.
                    for (int i = 0; i < pluginlist.Count; )
                    {
                        PluginObj plugin = pluginlist[0].Tag as PluginObj;
                        plugin.PGroupID = group.PluginGroupID;
                        plugin.SortID = Plugin.GetGroupMaxSortID(plugin.PGroupID);
                        Plugin.UpdatePlugin(plugin);
                        pluginlist[0].Tag = plugin;
                            group.pluginlist.Add(pluginlist[0]);
                        pluginlist.Remove(pluginlist[0]);
                    }
                    // Rebinds the default group's list in case it was empty and never bound.
                    group.listbox_plugin.ItemsSource = group.pluginlist;
                    // When the delete succeeds, Plugin.SetHasToolInDefaultGroup is called. The
                    // Delete notice and removal from the panel follow in this branch whatever the
                    // result.
                    if (PluginGroup.DeleteGroupByID(this.PluginGroupID))
                    {
                        Plugin.SetHasToolInDefaultGroup();
                    }
                    CommonDeleteEvent.ESetChangePluginGroup(this.Tag, ActionType.Delete);
                    panel.Children.Remove(this);
                }
            }
            else
            {
                if (MessageBoxEx.Show(Window.GetWindow(this), "是否删除该分组？", "删除分组", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // For an empty group, a failed delete shows a message and leaves the control
                    // in place.
                    if (!PluginGroup.DeleteGroupByID(this.PluginGroupID))
                    {
                        MessageBoxEx.Show(Window.GetWindow(this), "删除分组失败！", "删除分组");
                        return;
                    }
                    CommonDeleteEvent.ESetChangePluginGroup(this.Tag, ActionType.Delete);
                    panel.Children.Remove(this);
                }
            }
        }

        /// <summary>
        /// Reads the current default group before SetDefaultGroup replaces it, so its SortID can be
        /// swapped later.
        /// </summary>
        private void menuDefault_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsDefaultGroup)
                return;
            PluginGroupObj groupobj = PluginGroup.IsExistsDefalutGroup();
            if (PluginGroup.SetDefaultGroup(this.PluginGroupID))
            {
                this.exp_plugingroup.FontWeight = FontWeights.DemiBold;
                IsDefaultGroup = true;
                this.exp_plugingroup.Header = this.PluginGroupName;
                this.exp_plugingroup.ToolTip = this.PluginGroupName + "(启用的插件将会在默认分组)";
                var panel = PluginOper.panelold;
                var controlList = panel.Children;
                // Calls ChangeGroupNoDefault on every other group to clear its bold header and
                // default tooltip.
                for (int i = 0; i < controlList.Count; i++)
                {
                    ucPluginGroup group = controlList[i] as ucPluginGroup;
                    if (group.PluginGroupID != this.PluginGroupID)
                    {
                        group.ChangeGroupNoDefault(group);
                    }
                }
                // If this group is already at index 0, nothing else is done, including the SortID
                // swap and the notices.
                if (panel.Children.IndexOf(this) == 0)
                    return;
                // Moves this group to the top. It then swaps SortID with the old default group;
                // for example, old default 1 and this 4 become this 1 and old 4.
                panel.Children.Remove(this);
                panel.Children.Insert(0, this);
                //刷新数据
                PluginGroupObj deflautgroup = PluginGroup.GetGroupByID(this.PluginGroupID);
                int temp = groupobj.SortID;
                groupobj.SortID = deflautgroup.SortID;
                deflautgroup.SortID = temp;

                PluginGroup.UpdateGroupSort(deflautgroup);
                PluginGroup.UpdateGroupSort(groupobj);
                CommonDeleteEvent.ESetChangePluginGroup("", ActionType.ActionCustom);
                CommonDeleteEvent.ESetChangeReBindPluginGroup();
            }

        }

        /// <summary>
        /// Callers pass the same instance they call on (group.ChangeGroupNoDefault(group)), so
        /// this.PluginGroupName is the group's own name.
        /// </summary>
        public void ChangeGroupNoDefault(ucPluginGroup group)
        {
            group.IsDefaultGroup = false;
            group.exp_plugingroup.FontWeight = FontWeights.Normal;
            group.exp_plugingroup.Header = this.PluginGroupName;
            group.exp_plugingroup.ToolTip = this.PluginGroupName;
        }

        private void menuAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new group gets SortID one higher than the current maximum. A negative ID from
            // AddGroup means the name already exists. Only the Add event is raised; this method
            // does not touch the panel.
            frmChangeName frm = new frmChangeName(frmChangeName.OpType.Plugin, "");
            frm.Owner = Window.GetWindow(this);
            if (frm.ShowDialog() == true)
            {

                string name = frm.returnname;
                PluginGroupObj groupobj = new PluginGroupObj();
                groupobj.GroupName = name;
                groupobj.SortID = PluginGroup.GetGroupMaxSortID() + 1;
                groupobj.ID = PluginGroup.AddGroup(groupobj);
                if (groupobj.ID < 0)
                {
                    MessageBoxEx.Show("该分组已存在,请重新添加!", "添加分组");
                    return;
                }
                CommonDeleteEvent.ESetChangePluginGroup(groupobj, ActionType.Add);
            }
        }

        private void menuEdit_Click(object sender, RoutedEventArgs e)
        {
            frmChangeName frm = new frmChangeName(frmChangeName.OpType.Plugin, this.PluginGroupName);
            frm.Owner = Window.GetWindow(this);
            // Saves only when the dialog is accepted with a changed name; a false result from
            // UpdateGroup is shown as a duplicate-name message.
            if (frm.ShowDialog() == true && frm.returnname != this.PluginGroupName)
            {
                PluginGroupObj group = PluginGroup.GetGroupByID(this.PluginGroupID);
                group.GroupName = frm.returnname;
                if (!PluginGroup.UpdateGroup(group))
                {
                    MessageBoxEx.Show(Window.GetWindow(this), "该分组名称已存在,请重新编辑！", "修改分组");
                    return;
                }
                // The notice is sent before the local name and header are updated, and the
                // default-group tooltip suffix is kept.
                CommonDeleteEvent.ESetChangePluginGroup(group, ActionType.Update);
                this.PluginGroupName = group.GroupName;
                this.exp_plugingroup.Header = this.PluginGroupName;
                this.exp_plugingroup.ToolTip = IsDefaultGroup ? this.PluginGroupName + "(启用的插件将会在默认分组)" : this.PluginGroupName;

            }
        }




        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs before the group's context menu shows, turning off delete and move for the
            // default group, which stays at the top of the panel.
            if (IsDefaultGroup)
            {
                menuDel.IsEnabled = false;
                menuMove.IsEnabled = false;
            }
            else
            {
                menuDel.IsEnabled = true;
                menuMove.IsEnabled = true;
            }
        }

        private void menuMove_Click(object sender, RoutedEventArgs e)
        {
            // Opens the up/down menu at a fixed 80 × 55 size to the right of this group; its items
            // call GroupMove.
            contextMove.Width = 80;
            contextMove.Height = 55;
            contextMove.PlacementTarget = this;
            contextMove.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            contextMove.IsOpen = true;

        }


    }
}
