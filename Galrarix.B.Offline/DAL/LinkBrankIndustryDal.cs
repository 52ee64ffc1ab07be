/*
 * Binds the inherited offline data-access methods to the LINK_BRANK_INDUSTRY table through the
 * TableName override and adds no other members.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:LinkBrankIndustryDal
    /// </summary>
    public class LinkBrankIndustryDal : OfflineBaseDAL
    {       
        public override string TableName
        {
            get { return "LINK_BRANK_INDUSTRY"; }
        }        
    }

   
}
