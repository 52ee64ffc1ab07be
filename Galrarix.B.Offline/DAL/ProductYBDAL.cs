/*
 * Binds the inherited offline data-access methods to PKG_INFO_YB, the same table PkgInfoYBDal
 * names, and adds nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:ProductYBDAL
    /// </summary>
    public class ProductYBDAL : OfflineBaseDAL
    {        
        public ProductYBDAL() { }

        public override string TableName
        {
            get { return "PKG_INFO_YB"; }
        }        
    }
}
