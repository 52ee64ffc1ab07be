/*
 * Binds md_userconfig to the data connection key. On upgrade it adds DbVersion, MainLeft, MainTop
 * and Skin as nullable text columns when an older table lacks them.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    internal class UserConfigDAL : LocalBaseDAL
    {

        protected static DataTable dtColoumnInfo;
        public override string TableName
        {
            get { return "md_userconfig"; }
        }

        public override string ConnectionKey
        {
            get { return "data"; }
        }

        protected override void ExecutUpgrade()
        {
            // The first table of an unfiltered GetList gives the column snapshot each check reads.
            // Every column the ALTER adds is also added to the snapshot, keeping later checks in
            // step with the table.
            dtColoumnInfo = GetList().Tables[0];
            string sql = "";
            // This DbVersion is a separate column from the one SystemConfigDAL adds to
            // md_systemconfig in the config database.
            if (!IsExistColumn("DbVersion", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_userconfig' ADD COLUMN  'DbVersion' varchar(10) null";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("DbVersion");
            }
            if (!IsExistColumn("MainLeft", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE md_userconfig ADD COLUMN  MainLeft nvarchar(50) null";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("MainLeft");
            }
            if (!IsExistColumn("MainTop", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE md_userconfig ADD COLUMN 'MainTop' nvarchar(50) null";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("MainTop");
            }
            if (!IsExistColumn("Skin", DbType.data, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_userconfig' ADD COLUMN 'Skin' nvarchar(50) null";
                ExectSql(sql, DbType.data);
                dtColoumnInfo.Columns.Add("Skin");
            }
        }
    }
}
