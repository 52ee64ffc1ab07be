using System.Windows;

namespace Galrarix.B
{
    /// <summary>
    /// 单实例窗体：同类型、同 Tag 的窗体已打开时激活它，不再打开新的
    /// </summary>
    public static class SingleWindowHelper
    {
        public static void Show(Window window)
        {
            foreach (Window item in Application.Current.Windows)
            {
                if (item != window && item.GetType() == window.GetType() && Equals(item.Tag, window.Tag))
                {
                    if (item.WindowState == WindowState.Minimized)
                        item.WindowState = WindowState.Normal;
                    item.Activate();
                    return;
                }
            }
            window.Show();
        }
    }
}
