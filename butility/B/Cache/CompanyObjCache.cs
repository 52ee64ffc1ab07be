using System.Collections;

namespace Galrarix.B.Cache
{
	/// <summary>
	/// Description of CompanyObjCache.
	/// </summary>
	  internal static class CompanyObjCache
    {
        private static readonly Hashtable CompanyQueue;
        static CompanyObjCache()
        {
            // The synchronized wrapper makes each single call thread-safe, but enumeration is not
            // covered by it.
            CompanyQueue = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// 以ＩＤ為關鍵字將企業部門保存到緩存中
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <param name="value">企業部門對象</param>
        public static void AddCompany(int key, CompanyObj value)
        {
            // First write wins: a second AddCompany with the same id leaves the first object in
            // place.
            if (!CompanyQueue.ContainsKey(key))
            {
                CompanyQueue[key] = value;
            }
        }

        /// <summary>
        /// 根据id从Cache中获取企业部门对象
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <returns>企業部門對象</returns>
        public static CompanyObj GetCompany(int key)
        {
            // Returns null when the id is absent, so callers must check for null or call
            // IsExistKey first.
            return CompanyQueue[key] as CompanyObj;
        }

        /// <summary>
        /// 是否存在關鍵字
        /// </summary>
        /// <param name="key">ＩＤ關鍵字</param>
        /// <returns>如果指定的key已存在，返回true，否則返回false</returns>
        public static bool IsExistKey(int key)
        {
            return CompanyQueue.ContainsKey(key);
        }
    }
}
