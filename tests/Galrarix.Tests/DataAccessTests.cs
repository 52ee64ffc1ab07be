using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Galrarix.Data;
using Galrarix.Data.SQLite;
using Xunit;

namespace Galrarix.Tests
{
    public class DataAccessTests : IDisposable
    {
        private class ItemDAL : BaseDAL
        {
            public override string TableName { get { return "md_item"; } }
            public override string ConnectionKey { get { return "test_items"; } }
        }

        private readonly string folder = Path.Combine(Path.GetTempPath(), "galrarix-data-" + Guid.NewGuid().ToString("N"));
        private readonly string conn;

        public DataAccessTests()
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "items.db");
            SQLiteConnection.CreateFile(file);
            using (SQLiteConnection c = new SQLiteConnection("Data Source=" + file))
            {
                c.Open();
                c.ChangePassword("secret");
            }
            conn = "Data Source=" + file + ";Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10;Password=secret";
            SQLiteHelper.Execute(conn, "create table md_item (ID integer primary key autoincrement, Name nvarchar(50), SortID int)");
            ConnectionManager.Add("test_items", conn);
        }

        public void Dispose()
        {
            ConnectionManager.Delete("test_items");
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WritesUpdatesPagesAndReadsRowsOnAPasswordProtectedFile()
        {
            ItemDAL dal = new ItemDAL();
            for (int i = 1; i <= 5; i++)
                Assert.Equal(1, dal.Add(new Col("Name", "it's " + i), new Col("SortID", i)));

            Assert.Equal(3, dal.Update(new[] { new Col("SortID", "SortID+10", true) }, new SearchParameter("SortID", 3, OperateChar.大于等于)));
            Assert.Equal(1, dal.Update(2, new[] { new Col("Name", "renamed") }));

            int total = 0;
            DataSet page = dal.GetList(2, 2, "SortID", ref total);
            Assert.Equal(5, total);
            Assert.Equal(new[] { "it's 3", "it's 4" }, new[] { page.Tables[0].Rows[0]["Name"], page.Tables[0].Rows[1]["Name"] });
            Assert.Equal(13, Convert.ToInt32(page.Tables[0].Rows[0]["SortID"]));

            Assert.Equal("renamed", dal.GetInfo(2).Tables[0].Rows[0]["Name"]);
            Assert.Equal(2, dal.GetList("Name", "ID desc", new List<SearchParameter> { new SearchParameter("ID", "1,2", OperateChar.@in) }).Tables[0].Rows.Count);
            Assert.Single(dal.GetList(null, new SearchParameter("Name", "it's%", OperateChar.like), new SearchParameter("SortID", 13, OperateChar.小于)).Tables[0].Rows);

            Assert.Throws<SQLiteException>(() => SQLiteHelper.Query(conn.Replace("Password=secret", "Password=wrong"), "select * from md_item"));
        }

        [Fact]
        public void RolledBackRowsAreGoneAndCommittedOnesStay()
        {
            ItemDAL dal = new ItemDAL();
            dal.BeginCommand();
            dal.Add(new Col("Name", "a"));
            dal.RollbackCommand();
            dal.BeginCommand();
            dal.Add(new Col("Name", "b"));
            dal.CommitCommand();

            DataTable rows = dal.GetList().Tables[0];
            Assert.Single(rows.Rows);
            Assert.Equal("b", rows.Rows[0]["Name"]);
            Assert.Equal(1, dal.Delete(new List<SearchParameter> { new SearchParameter("Name", "b") }));
            Assert.Empty(dal.GetList().Tables[0].Rows);
        }
    }
}
