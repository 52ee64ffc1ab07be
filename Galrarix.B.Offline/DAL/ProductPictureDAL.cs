/*
 * Binds the inherited offline data-access methods to the PKG_INFO_PICTURE table through the
 * TableName override and adds nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:ProductPictureDAL
    /// </summary>
    public class ProductPictureDAL : OfflineBaseDAL
    {        
        public ProductPictureDAL() { }

        public override string TableName
        {
            get { return "PKG_INFO_PICTURE"; }
        }        
    }
}
