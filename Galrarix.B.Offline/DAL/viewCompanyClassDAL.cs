/*
 * Sets TableName to viewCompanyClass, so every inherited insert, update and lookup runs against
 * that name; no other members are added.
 */
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:viewCompanyClassDAL
    /// </summary>
    public class viewCompanyClassDAL : OfflineBaseDAL
    {              
        public viewCompanyClassDAL() { }
        public override string TableName
        {
            get { return "viewCompanyClass"; }
        }

       
    }

   
}
