/*
 * Binds the inherited offline data-access methods to the PKG_CLASS table through the TableName
 * override and adds nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:PkgClassDAL
    /// </summary>
    public class PkgClassDAL : OfflineBaseDAL
    {        
        public PkgClassDAL() { }
        
        public override string TableName
        {
            get { return "PKG_CLASS"; }
        }

    }
}
