/*
 * Binds the inherited offline data-access methods to the LINK_CLASS_BRANK table through the
 * TableName override and adds no other members.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:LinkClassBrankDal
    /// </summary>
    public class LinkClassBrankDal : OfflineBaseDAL
    {       
       
        public override string TableName
        {
            get { return "LINK_CLASS_BRANK"; }
        }

        
    }

   
}
