/*
 * Keeps CompanyGroupObj instances in one process-wide synchronized Hashtable keyed by int ID,
 * built once by the static constructor and shared by every caller. An ID keeps the first object
 * stored for it, and nothing here removes or replaces an entry.
 */
using System.Collections;
namespace Galrarix.B.Cache
{
    /// <summary>
    /// Description of CompanyGroupObjCache.
    /// </summary>
    public static class CompanyGroupObjCache
    {
        private static readonly Hashtable CompanyGroupObjQueue;
        static CompanyGroupObjCache()
        {
            CompanyGroupObjQueue = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// 以ＩＤ為關鍵字將企業部門保存到緩存中
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <param name="value">企業部門對象</param>
        public static void AddCompanyGroupObj(int key, CompanyGroupObj value)
        {
            // An ID that is already present is left as it is, so a later object for the same ID is
            // dropped without notice.
            if (!CompanyGroupObjQueue.ContainsKey(key))
            {
                CompanyGroupObjQueue[key] = value;
            }
        }

        /// <summary>
        /// 根据id从Cache中获取企业部门对象
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <returns>企業部門對象</returns>
        public static CompanyGroupObj GetCompanyGroupObj(int key)
        {
            // Gives null when the ID is absent, since the Hashtable indexer returns null for a
            // missing key.
            return CompanyGroupObjQueue[key] as CompanyGroupObj;
        }

        /// <summary>
        /// 是否存在關鍵字
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <returns>如果指定的key已存在，返回true，否則返回false</returns>
        public static bool IsExistKey(int key)
        {
            return CompanyGroupObjQueue.ContainsKey(key);
        }
    }
}
