/*
 * Fetches the child classes of a parent from the online library type web API and turns each
 * returned row into a PkgClassObj. GetChildClass sends pid, checks that State is "1" and walks the
 * Rows list. Rows whose ID is already in PkgClassObjCache yield the cached instance. Other rows
 * are built by InitializationObj, filled from the GroupName, ParentID and ID fields, and stored in
 * the cache. BaseListToList casts a BaseGroup list back to PkgClassObj.
 */
using System.Collections;
using System.Collections.Generic;
using Galrarix;
using Galrarix.B;
using Galrarix.B.Cache;

namespace Galrarix.B
{
    public class PkgClass
    {
        public static List<Galrarix.BaseGroup> GetChildClass(int pid)
        { 
            List<Galrarix.BaseGroup> lst = new List<Galrarix.BaseGroup>();
            Dictionary<string, string> dicPara = new Dictionary<string, string>();    
            dicPara.Add("pid", pid.ToString());
            Dictionary<string, object> dicRes = Galrarix.Net.WebAPI.Get(InterfaceUrl.IOnlineLibraryType, dicPara).GetList();
            // An empty response or any State other than "1" yields an empty list rather than an
            // error.
            if (dicRes.Count > 0 && Galrarix.MdConvert.ToString(dicRes["State"], "") == "1")
            { 
                ArrayList arrayList = (ArrayList)dicRes["Rows"];
                for (int i = 0; i < arrayList.Count; i++)
                {
                     Dictionary<string, object> dicPkgClassObj = (Dictionary<string, object>)arrayList[i];
                     // The cache lookup uses the same ID field that the object is built and
                     // cached under.
                     int classId = MdConvert.ToInt32(dicPkgClassObj["ID"], 0);
                     if (PkgClassObjCache.IsExistKey(classId))
                     {
                         // On a cache hit, the caller's list receives the instance already held in
                         // the cache.
                         PkgClassObj tmp = PkgClassObjCache.GetPkgClassObj(classId);
                         InitializationObj(dicPkgClassObj);
                         lst.Add(tmp);
                     }
                     else
                     { 
                         lst.Add(InitializationObj(dicPkgClassObj));
                     }
                }
            }
            return lst;
        }

        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="dicPkgClassObj"></param>
        /// <returns></returns>
        public static PkgClassObj InitializationObj(Dictionary<string, object> dicPkgClassObj)
        {
            PkgClassObj pkgClassObj = new PkgClassObj();
            InitializationObj(dicPkgClassObj, pkgClassObj);
            // The object is cached under the ID read from its row, so a later GetChildClass call
            // that returns a row with the same ID finds it through IsExistKey.
            PkgClassObjCache.AddPkgClassObj(pkgClassObj.ID, pkgClassObj);
            return pkgClassObj;
        }

        /// <summary>
        /// Fills an existing object in place, so the caller chooses whether a new or an
        /// already-held instance is updated.
        /// </summary>
        public static void InitializationObj(Dictionary<string, object> dicRes, PkgClassObj pkgClassObj)
        {
            pkgClassObj.Name = MdConvert.ToString(dicRes["GroupName"],"");
            pkgClassObj.ParentID = MdConvert.ToInt32(dicRes["ParentID"],0);
            pkgClassObj.ID = MdConvert.ToInt32(dicRes["ID"],0);
        }

        /// <summary>
        /// 将BaseGroup集合转换为List<PkgClassObj>集合
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static List<PkgClassObj> BaseListToList(List<BaseGroup> lst)
        {
            List<PkgClassObj> newLst = new List<PkgClassObj>();
            foreach (BaseGroup item in lst)
            {
                // The explicit cast throws InvalidCastException if any element is a BaseGroup that
                // is not a PkgClassObj, such as a group built elsewhere.
                newLst.Add((PkgClassObj)item);
            }
            return newLst;
        }

    }
}
