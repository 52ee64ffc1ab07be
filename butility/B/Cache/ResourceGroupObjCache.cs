/*
 * Holds ResourceGroupObj instances in a process-wide synchronized Hashtable keyed by int, built
 * once by the static constructor. The first object added for a key stays, and nothing here removes
 * entries.
 */
using System.Collections;

namespace Galrarix.B.Cache
{
	/// <summary>
    /// 企业部门缓存<企业Id,企业部门对象>
    /// </summary>
    public static class ResourceGroupObjCache
    {
        private static readonly Hashtable resGroupObjQueue;
        static ResourceGroupObjCache()
        {
            resGroupObjQueue = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// 根据企业id添加企业对象到Cache
        /// </summary>
        /// <param name="key">企业id</param>
        /// <param name="value">企业对象</param>
        public static void AddResourceGroupObj(int key, ResourceGroupObj value)
        {
            // First write wins: a second add for the same key does nothing and reports nothing.
            if (!resGroupObjQueue.ContainsKey(key))
            {
                resGroupObjQueue[key] = value;
            }
        }

        /// <summary>
        /// 根据企业id从Cache获取企业对象
        /// </summary>
        /// <param name="key">企业id</param>
        /// <returns>企业对象</returns>
        public static ResourceGroupObj GetResourceGroupObj(int key)
        {
            // A missing key gives null, so callers can test the result or call IsExistKey first.
            return resGroupObjQueue[key] as ResourceGroupObj;
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="key">企业id</param>
        /// <returns></returns>
        public static bool IsExistKey(int key)
        {
            return resGroupObjQueue.ContainsKey(key);
        }
	}
}
