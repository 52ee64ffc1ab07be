/*
 * Binds the md_plugin table to the data connection key. On upgrade it adds GroupID, Size, SoftID
 * and CPath to older tables that lack them, with the two int columns defaulting to 0.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data;
using Galrarix.Drawing;
namespace Galrarix.B.DB
{
    internal class PluginDAL : LocalBaseDAL
    {
        protected static DataTable dtColoumnInfo;
        public override string TableName
        {
            get { return "md_plugin"; }
        }

        public override string ConnectionKey
        {
            get { return "data"; }
        }

        protected override void ExecutUpgrade()
        {
            // Each check reads the snapshot taken from the first table of an unfiltered GetList.
            // The snapshot gains each column the ALTER adds, so it matches the table again.
            dtColoumnInfo = GetList().Tables[0];
            string sql = "";
            if (!IsExistColumn("GroupID", DbType.data, dtColoumnInfo))
            {
                // Existing rows get GroupID 0, which GetPluginByGroupID can then match.
                sql = "ALTER TABLE 'md_plugin' ADD COLUMN 'GroupID' int DEFAULT 0 ";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("GroupID");
            }
            if (!IsExistColumn("Size", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_plugin' ADD COLUMN 'Size' nvarchar(50) ";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("Size");
            }
            if (!IsExistColumn("SoftID", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_plugin' ADD COLUMN 'SoftID' int DEFAULT 0 ";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("SoftID");
            }
            if (!IsExistColumn("CPath", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_plugin' ADD COLUMN 'CPath' nvarchar(500) ";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("CPath");
            }
          
        }
    }
}
