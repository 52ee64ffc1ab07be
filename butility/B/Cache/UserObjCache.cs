/*
 * Caches UserObj instances in one shared synchronized Hashtable reached through two sets of
 * methods. Add and Get key entries by the object's ID, while the int-keyed methods add with
 * replacement, read, remove and test. Hashtable compares keys with Equals, so a boxed int and a
 * string never match, and the two sets see the same entry only when their key types agree.
 */
using System.Collections;
namespace Galrarix.B.Cache
{
	/// <summary>
	/// Description of UserObjCache.
	/// </summary>
	 internal class UserObjCache
    {
        private static readonly Hashtable resUserObjQueue;

        static UserObjCache()
        {
            resUserObjQueue = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// Null values are skipped, and an ID already present keeps its first object, unlike
        /// AddUserObj, which replaces it.
        /// </summary>
        public static void Add(UserObj value)
        {
            if (value != null)
            {
                if (!resUserObjQueue.ContainsKey(value.ID))
                {
                    resUserObjQueue[value.ID] = value;
                }
            }
        }

        public static UserObj Get(string key)
        {
            return resUserObjQueue[key] as UserObj;
        }

        /// <summary>
        /// 添加指定用户
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddUserObj(int key, UserObj value)
        {
            if (resUserObjQueue.ContainsKey(key))
            {
                resUserObjQueue.Remove(key);
            }
            resUserObjQueue[key] = value;
        }

        /// <summary>
        /// 获取指定用户
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static UserObj GetUserObj(int key)
        {
            return resUserObjQueue[key] as UserObj;
        }

        /// <summary>
        /// 移除指定用户
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveUserObj(int key)
        {
            resUserObjQueue.Remove(key);
        }

        /// <summary>
        /// 是否存在指定用户
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsExistKey(int key)
        {
            return resUserObjQueue.ContainsKey(key);
        }

        /// <summary>
        /// 获取用户缓存
        /// </summary>
        /// <returns></returns>
        public static Hashtable GetCacheList()
        {
            // Hands back the cache table itself, so changes a caller makes show up in the cache,
            // and enumerating it while other threads write can throw.
            return resUserObjQueue;
        }
    }
}
