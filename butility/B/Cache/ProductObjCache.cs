using System.Collections;

namespace Galrarix.B.Cache
{
    public class ProductObjCache
    {
        private static readonly Hashtable productObjQueue;
        static ProductObjCache()
        {
            // The synchronized wrapper makes each single operation thread-safe. Keys are strings
            // and are compared case-sensitively.
            productObjQueue = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// 根据产品版本号key从Cache中添加证券品种对象
        /// </summary>
        /// <param name="key">产品版本号key</param>
        /// <param name="value">证券品种对象</param>
        public static void AddProductObjObj(string key, ProductObj value)
        {
            // Another thread can add the same key between this check and the write; the indexer
            // then overwrites it instead of throwing on the duplicate.
            if (!productObjQueue.ContainsKey(key))
            {
                productObjQueue[key] = value;
            }
        }

        /// <summary>
        /// 根据产品版本号key从Cache中获取证券品种对象
        /// </summary>
        /// <param name="key">产品版本号key</param>
        /// <returns>证券品种对象</returns>
        public static ProductObj GetProductObj(string key)
        {
            // A missing or null key gives null rather than an exception.
            return productObjQueue[key] as ProductObj;
        }

        /// <summary>
        ///  指定的版本号key是否在缓存中存在
        /// </summary>
        /// <param name="key">产品版本号key</param>
        /// <returns>如果指定的版本号key已存在，返回true，否则返回false</returns>
        public static bool IsExistKey(string key)
        {
            return productObjQueue.ContainsKey(key);
        }
	}
}
