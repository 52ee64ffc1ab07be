using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrarix.B.enums;
using Galrarix.Wpf.Utility;
using Image = System.Windows.Controls.Image;

namespace Galrarix.B
{
    /// <summary>
    /// 悬浮球：桌面上总在最前的用户头像，可拖动；双击打开主面板；右键菜单为打开主面板、工具（本机插件）、退出程序
    /// </summary>
    public static class Ball
    {
        public static event Action<object, MenuType> ApplicationMenuClick;

        /// <summary>
        /// 点击工具，toolKey 为插件（PluginObj）
        /// </summary>
        public static event Action<object, object> ToolClick;

        private static Window ball;
        private static Image logo;

        public static void Show(Bitmap bitmap)
        {
            if (ball == null)
            {
                logo = new Image { Width = 48, Height = 48 };
                ball = new Window
                {
                    Width = 48,
                    Height = 48,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Content = logo,
                    Left = SystemParameters.PrimaryScreenWidth - 120,
                    Top = 120
                };
                ball.MouseLeftButtonDown += Ball_MouseLeftButtonDown;
                ball.ContextMenuOpening += Ball_ContextMenuOpening;
                ball.ContextMenu = new ContextMenu();
            }
            ChangeLogo(bitmap);
            ball.Show();
        }

        public static void ChangeLogo(Bitmap bitmap)
        {
            if (logo != null)
            {
                logo.Source = ImageSourceHelper.GetImageSourceByBitmap(bitmap);
            }
        }

        private static void Ball_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                RaiseMenu(MenuType.Main);
            }
            else
            {
                ball.DragMove();
            }
        }

        /// <summary>
        /// 菜单每次打开时重建，工具为本机已装的插件
        /// </summary>
        private static void Ball_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ContextMenu menu = ball.ContextMenu;
            menu.Items.Clear();

            MenuItem main = new MenuItem { Header = "打开主面板" };
            main.Click += (s, a) => RaiseMenu(MenuType.Main);
            menu.Items.Add(main);

            MenuItem tools = new MenuItem { Header = "工具" };
            foreach (PluginObj plugin in Plugin.GetAllPlugin())
            {
                MenuItem tool = new MenuItem { Header = plugin.Name, Tag = plugin };
                tool.Click += (s, a) =>
                {
                    if (ToolClick != null)
                        ToolClick(ball, ((MenuItem)s).Tag);
                };
                tools.Items.Add(tool);
            }
            tools.IsEnabled = tools.Items.Count > 0;
            menu.Items.Add(tools);

            menu.Items.Add(new Separator());
            MenuItem exit = new MenuItem { Header = "退出程序" };
            exit.Click += (s, a) => RaiseMenu(MenuType.Exit);
            menu.Items.Add(exit);
        }

        private static void RaiseMenu(MenuType type)
        {
            if (ApplicationMenuClick != null)
                ApplicationMenuClick(ball, type);
        }
    }
}
