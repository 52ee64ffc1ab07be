/*
 * Declares the kinds of object to load, plus the event signatures for an image button click and
 * for a changed list of leaves.
 */
namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 用于加载对象类型
    /// </summary>
    public enum LoadObjType
    {
        Product,
        Company
    }


#region event define
    public delegate void ImageButtonClickEvent( ProductFolder sender );
    public delegate void SourceChangedEvent(System.Collections.Generic.List<Galrarix.BaseLeaf> sender);
    #endregion

}
