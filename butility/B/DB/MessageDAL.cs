/*
 * Binds the md_message table to the data connection key; its upgrade step is empty, so no columns
 * are ever added to that table.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    internal class MessageDAL : LocalBaseDAL
    {
        protected static DataTable dtColoumnInfo;
        public override string ConnectionKey
        {
            get { return "data"; }
        }

        public override string TableName
        {
            get { return "md_message"; }
        }

        protected override void ExecutUpgrade()
        {
        }
    }
}
