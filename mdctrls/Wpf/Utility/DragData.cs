namespace Galrarix.Wpf.Utility
{
    /// <summary>
    /// 当前拖拽的数据（CustomDragDropHelper 开始拖拽时记录）
    /// </summary>
    public static class DragData
    {
        public static object Data { get; set; }
    }
}
