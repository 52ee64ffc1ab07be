/*
 * Binds md_systemconfig to the config connection key. On upgrade it adds DbVersion, IsSetPlugin
 * and UpdateVer to older tables that lack them.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    internal class SystemConfigDAL : LocalBaseDAL
    {

        protected static DataTable dtColoumnInfo;
        public override string TableName
        {
            get { return "md_systemconfig"; }
        }

        public override string ConnectionKey
        {
            get { return "config"; }
        }

        protected override void ExecutUpgrade()
        {
            // The first table of an unfiltered GetList serves as the column snapshot for each
            // existence check. Each column added by ALTER is also added to the snapshot, so later
            // checks agree with the table.
            dtColoumnInfo = GetList().Tables[0];
            string sql = "";
            if (!IsExistColumn("DbVersion", DbType.config, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_systemconfig' ADD COLUMN 'DbVersion' varchar(10) null";
                ExectSql(sql, DbType.config);
                dtColoumnInfo.Columns.Add("DbVersion");
            }
            if (!IsExistColumn("IsSetPlugin", DbType.config, dtColoumnInfo))
            {
                // IsSetPlugin is added as an int with no default, so existing rows hold null in
                // it.
                sql = "ALTER TABLE 'md_systemconfig' ADD COLUMN 'IsSetPlugin' int";
                ExectSql(sql, DbType.config);
                dtColoumnInfo.Columns.Add("IsSetPlugin");
            }
            if (!IsExistColumn("UpdateVer", DbType.config, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_systemconfig' ADD COLUMN 'UpdateVer' varchar(1000) null";
                ExectSql(sql, DbType.config);
                dtColoumnInfo.Columns.Add("UpdateVer");
            }
        }
    }
}
