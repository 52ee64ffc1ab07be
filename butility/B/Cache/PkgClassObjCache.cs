using System.Collections;
namespace Galrarix.B.Cache
{
    /// <summary>
    /// Description of PkgClassObjCache.
    /// </summary>
    public static class PkgClassObjCache
    {
        private static readonly Hashtable PkgClassObjQueue;
        static PkgClassObjCache()
        {
            // The synchronized wrapper makes each single operation thread-safe.
            PkgClassObjQueue = Hashtable.Synchronized(new Hashtable());
        }
        /// <summary>
        /// 以ＩＤ為關鍵字將證券品種類別對象保存到緩存中
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <param name="value">證券品種類別對象</param>
        public static void AddPkgClassObj(int key, PkgClassObj value)
        {
            // First write wins: an existing entry is never replaced, even by a newer object.
            if (!PkgClassObjQueue.ContainsKey(key))
                PkgClassObjQueue[key] = value;
        }

         /// <summary>
        /// 根据id从Cache中获取证券品种类别对象
        /// </summary>
         /// <param name="key">ＩＤ關鍵字</param>
        /// <returns>证券品种类别对象</returns>
        public static PkgClassObj GetPkgClassObj(int key)
        {
            // A missing id gives null rather than an exception.
            return PkgClassObjQueue[key] as PkgClassObj;
        }

          /// <summary>
        /// 是否存在關鍵字
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <returns></returns>
        public static bool IsExistKey(int key)
        {
          return  PkgClassObjQueue.ContainsKey(key);
        }
    }
}
