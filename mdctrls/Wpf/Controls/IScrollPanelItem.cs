namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// ScrollPanel 的子项：滚动到可见时调用 ScrollToView
    /// </summary>
    public interface IScrollPanelItem
    {
        void ScrollToView();
    }
}
