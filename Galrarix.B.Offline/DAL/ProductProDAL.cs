/*
 * Binds the inherited offline data-access methods to the PKG_INFO_PRO table through the TableName
 * override and adds nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:ProductProDAL
    /// </summary>
    public class ProductProDAL : OfflineBaseDAL
    {        
        public ProductProDAL() { }
        
        public override string TableName
        {
            get { return "PKG_INFO_PRO"; }
        }
    }
}
