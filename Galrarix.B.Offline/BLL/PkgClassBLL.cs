/*
 * Keeps a process-wide list of category records and answers child and id lookups from it.
 * GetCacheList fills the list lazily, and GetPkgClassObj reloads the whole list when an id is
 * missing, so lookups also find rows added after the first load. GetChildren reads only the cached
 * list, while GetAllChildrenByCPath and GetAllPkgClass query the database directly, the latter on
 * an optional other connection key. Rows become PkgClassObj through ConvertToList and
 * InitialPkgClassObj, and Update adds to a row's product count before saving it through the
 * caller's data access object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrarix.Data;

namespace Galrarix.B.Offline.BLL
{
    public class PkgClassBLL
    {
        /// <summary>
        /// Process-wide category cache, loaded on first use and again when a class id is not in it
        /// (a class that mdofflindb imported while the service runs).
        /// </summary>
        static List<PkgClassObj> m_CacheList = new List<PkgClassObj>();

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        public static List<PkgClassObj> GetCacheList()
        {
            // An empty list counts as not loaded, so an empty category table is queried again on
            // every call.
            if (m_CacheList.Count == 0)
            {
                m_CacheList = GetPkgClassFromDB();
            }
            return m_CacheList;
        }

        /// <summary>
        /// 获取数据从数据库
        /// </summary>
        private static List<PkgClassObj> GetPkgClassFromDB()
        {
            Galrarix.B.DAL.PkgClassDAL pkgClassDAL = new Galrarix.B.DAL.PkgClassDAL();
            // Rows are ordered by SortID descending, and the cache and GetChildren results keep
            // that order.
            return ConvertToList(pkgClassDAL.GetList("*", "SortID desc"));
        }
        private static List<PkgClassObj> ConvertToList(DataSet ds)
        {
            List<PkgClassObj> lstPkgClassObj = new List<PkgClassObj>();
            // A null DataSet or one with no tables gives an empty list, which GetCacheList then
            // treats as not yet loaded.
            if (ds == null || ds.Tables.Count <= 0)
            {
                return lstPkgClassObj;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                lstPkgClassObj.Add(InitialPkgClassObj(dr));
            }
            return lstPkgClassObj;
        }
        private static PkgClassObj InitialPkgClassObj(DataRow dr)
        {
            PkgClassObj pObj = new PkgClassObj();
            // ID and PID must both be numeric, or int.Parse throws and the whole load fails.
            pObj.ID = int.Parse(dr["ID"].ToString());
            pObj.Name = dr["CName"].ToString();
            pObj.ParentID = int.Parse(dr["PID"].ToString());
            pObj.CPath = dr["CPath"].ToString();
            return pObj;
        }

        public static List<BaseGroup> GetChildren(int pId)
        {
            List<BaseGroup> lstPkgClass = new List<BaseGroup>();
            // Only direct children match, since deeper descendants have a different ParentID; an
            // unknown pId returns an empty list without reloading the cache.
            foreach (var item in GetCacheList().Where(p => p.ParentID == pId).ToList())
            {
                lstPkgClass.Add(item as BaseGroup);
            }
            return lstPkgClass;
        }

        /// <summary>
        /// 根据父节点路径获取某节点下的所有子节点
        /// </summary>
        public static List<BaseGroup> GetAllChildrenByCPath(string strPId)
        {
            List<BaseGroup> lstPkgClass = new List<BaseGroup>();
            // strPId must parse as an int, or int.Parse throws before any query runs.
            var pobj = GetPkgClassObj(int.Parse(strPId));
            if (pobj == null)
            {
                return lstPkgClass;
            }
            
            Galrarix.B.DAL.PkgClassDAL pkgClassDAL = new Galrarix.B.DAL.PkgClassDAL();
            // '_' is compared as literal text in the in-list, so path "01" selects rows whose
            // first three characters are "01_", such as "01_02" and "01_02_05", but not "01"
            // itself.
            var strConditin = "select * from pkg_class where  substr(cpath,1,"+ (pobj.CPath.Length+1) +") in('" + pobj.CPath + "_')";
            var res = pkgClassDAL.GetListExecSql(strConditin);
            lstPkgClass = ConvertPkgClassToBaseGroup(ConvertToList(res));
            return lstPkgClass;
        }
        public static PkgClassObj GetPkgClassObj(int id)
        {
            // Exists makes the cache load first; a miss reloads everything once, and if the id is
            // still absent the method returns null.
            if (!GetCacheList().Exists(p => p.ID == id))
            {
                m_CacheList = GetPkgClassFromDB();
            }
            // If the same id appears twice, the first one in SortID-descending order is returned.
            return m_CacheList.Where(p => p.ID == id).FirstOrDefault();
        }
        public static List<BaseGroup> ConvertPkgClassToBaseGroup(List<PkgClassObj> lstPkgClass)
        {
            List<BaseGroup> lstBaseG = new List<BaseGroup>();
            foreach (var pobj in lstPkgClass)
            {
                // The same objects are added, not copies, so both lists share them.
                lstBaseG.Add(pobj);
            }
            return lstBaseG;
        }

        public static List<PkgClassObj> GetAllPkgClass(string strConKey="")
        {
            Galrarix.B.DAL.PkgClassDAL pkgClassDAL = new Galrarix.B.DAL.PkgClassDAL();
            if (strConKey != "")
            {
                pkgClassDAL.ConnectionKeyExt = strConKey;
            }
            // Unlike GetPkgClassFromDB, this passes no column list or order, and the rows it
            // returns never touch the cache.
            return ConvertToList(pkgClassDAL.GetList(null));
        }

        /// <summary>
        /// 更新类别的产品数量
        /// </summary>
        public static void Update(DataRow dr,int nCount,Galrarix.B.DAL.PkgClassDAL dal)
        {

            // ProdCount must be numeric, and nCount may be negative: a count of 12 with nCount -3
            // writes 9 to the row, which dal then saves.
            int cnt = int.Parse(dr["ProdCount"].ToString());
            cnt += nCount;
            dr["ProdCount"] = cnt;
            dal.Update(dr);
        }

        public static bool IsExist(int id, Galrarix.B.DAL.PkgClassDAL pkgDal)
        {
            return pkgDal.IsExist(id);
        }
    }
}
