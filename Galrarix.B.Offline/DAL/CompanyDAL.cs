/*
 * Gives the shared offline data-access methods the table CO_INFO by overriding TableName; it adds
 * nothing else.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:CompanyDAL
    /// </summary>
    public class CompanyDAL : OfflineBaseDAL
    {        
        public CompanyDAL() { }

        public override string TableName
        {
            get { return "CO_INFO"; }
        }
        
    }
}
