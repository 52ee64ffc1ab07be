/*
 * Binds the md_loginduser table to the config connection key. On upgrade it adds the Phone and
 * Email columns when an older table lacks them.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    internal class LoginedUserDAL :LocalBaseDAL
    {
        protected static DataTable dtColoumnInfo;
        public override string TableName
        {
            get { return "md_loginduser"; }
        }

        public override string ConnectionKey
        {
            get { return "config"; }
        }

        protected override void ExecutUpgrade()
        {
            // The first table of an unfiltered GetList is kept as the column snapshot passed to
            // each IsExistColumn check.
            dtColoumnInfo = GetList().Tables[0];
            string sql = "";
            if (!IsExistColumn("Phone", DB.DbType.config, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_loginduser' ADD COLUMN 'Phone'  nvarchar(50) ";
                ExectSql(sql, DbType.config);
                // Adding the column to the snapshot keeps it in step with the altered table, so
                // later checks see it.
                dtColoumnInfo.Columns.Add("Phone");
            }
            if (!IsExistColumn("Email", DB.DbType.config, dtColoumnInfo))
            {
                sql = "ALTER TABLE 'md_loginduser' ADD COLUMN 'Email'  nvarchar(50) ";
                ExectSql(sql, DbType.config);
                dtColoumnInfo.Columns.Add("Email");
            }
          
        }
    }
}
