/*
 * Binds the inherited offline data-access methods to the PKG_CLASS_EXT table through the TableName
 * override and adds nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:PkgClassExtDAL
    /// </summary>
    public class PkgClassExtDAL : OfflineBaseDAL
    {        

        public PkgClassExtDAL() { }

        public override string TableName
        {
            get { return "PKG_CLASS_EXT"; }
        }
    }
}
