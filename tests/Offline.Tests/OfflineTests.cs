using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Galrarix.B.DAL;
using Galrarix.B.Offline.BLL;
using Galrarix.B.Offline.DataBaseBusiness;
using Galrarix.B.RemotingModel;
using Galrarix.Data;
using Galrarix.Data.SQLite;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Galrarix.Offline.Tests
{
    /// <summary>
    /// The program's side, in an AppDomain whose folder (the startup path AppUtility reads) is a temp folder.
    /// </summary>
    public class Sandbox : MarshalByRefObject
    {
        public Sandbox(string bin)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(bin, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }

        /// <summary>
        /// One package, as 021's MainWindow imports it (ImportObject, ImportProduct, ImportComp).
        /// </summary>
        public string Import(string zip)
        {
            // The connection the DALs write through, as the service registers it (021's start is missing).
            ConnectionManager.Add("default", DataConn.GetSingle("offline.db", true));
            ImportEnterBaseClass importBaseClass = new ImportEnterBaseClass();
            string strSourcePath = "";
            string tempPath = AppUtility.GetStartupPath(true) + "temp\\";
            if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
            importBaseClass.JieYa(zip, tempPath, ref strSourcePath);
            string strObjId = "";
            var type = importBaseClass.GetImportType(strSourcePath, ref strObjId);
            bool result = false;
            string targetDBPath = string.Format("{0}{1}", AppUtility.GetStartupPath(true), "offline.db");
            if (type == EnumImportType.Product)
            {
                ImportProductClass importProduct = new ImportProductClass();
                importProduct.ExecImportFile(strSourcePath, true);
                importProduct.InitialLocalConKey(strSourcePath, strObjId, true);
                importProduct.CreateTargetDB(targetDBPath, true);
                result = importProduct.ExecImport(strSourcePath, strObjId, true);
            }
            else if (type == EnumImportType.Comp)
            {
                ImportCompClass importComp = new ImportCompClass();
                importComp.ExecImportFile(strSourcePath, true);
                importComp.InitialLocalConKey(strSourcePath, strObjId, false);
                importComp.CreateTargetDB(targetDBPath, true);
                result = importComp.ExecImport(strSourcePath, strObjId, true);
            }
            importBaseClass.DeleteTemp(zip, false, strSourcePath);
            return type + " " + strObjId + " " + result;
        }

        public void StartService(int port)
        {
            Program.Start(port, "127.0.0.1");
        }

        public void Stop()
        {
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
                ChannelServices.UnregisterChannel(channel);
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
        }
    }

    public class OfflineTests : IDisposable
    {
        private const string Prod1 = "AB0100000001", Prod2 = "AB0100000002";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galrarix-offline-" + Guid.NewGuid().ToString("N"));
        private readonly AppDomain domain;
        private readonly Sandbox sandbox;
        private string extraSql = "";

        public OfflineTests()
        {
            Directory.CreateDirectory(folder);
            string assembly = new Uri(typeof(Sandbox).Assembly.CodeBase).LocalPath;
            domain = AppDomain.CreateDomain(folder, null, new AppDomainSetup { ApplicationBase = folder });
            sandbox = (Sandbox)domain.CreateInstanceFromAndUnwrap(assembly, typeof(Sandbox).FullName, false, 0, null,
                new object[] { Path.GetDirectoryName(assembly) }, null, null);
        }

        public void Dispose()
        {
            sandbox.Stop();
            try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { }
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        private string Offline(params string[] parts)
        {
            return Path.Combine(folder, "data", "offline", Path.Combine(parts));
        }

        /// <summary>
        /// A package as the server makes it: p&lt;id&gt;.db or c&lt;id&gt;.db (opened with the code's password), pkg\ and comp\.
        /// </summary>
        private string Package(string dbName, string prodName, params string[] prods)
        {
            string dir = Path.Combine(folder, "src-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            string conn = DataConn.GetSingle(dbName, dir);
            DataBase.CreateDataBase(dir + dbName, conn);
            string sql = "insert into CO_INFO(Id,Melvaria,CompName,City,RandID,ProdCount) values(7,'M7','Acme','Wuxi',1,2);" +
                "insert into PKG_CLASS(Id,PID,CPath,CName,SortID,ProdCount) values(1,0,'01','Bearings',2,1),(2,1,'01_02','Ball bearings',1,1);" +
                "insert into PKG_CLASS_EXT(Id,PID,CompID,SPath,SName,SortID) values(5,0,7,'05','Ours',1);" +
                "insert into PKG_INDUSTRY(Id,PID,IndPath,IndName,ProdCount) values(3,0,'03','Machines',1);" +
                "insert into PKG_BRANK(Id,BkName,ProdCount) values(4,'AcmeBrand',1);" +
                "insert into LINK_BRANK_INDUSTRY(Id,BkID,IndID,IndPath) values(1,4,'3','03');" +
                "insert into LINK_CLASS_BRANK(Id,CID,CPath,BkID) values(1,2,'01_02',4);" +
                "insert into LINK_CLASS_INDUSTRY(Id,CID,CPath,IndID,IndPath) values(1,2,'01_02','3','03');" + extraSql;
            SQLiteHelper.Execute(conn, sql);
            for (int i = 0; i < prods.Length; i++)
            {
                string p = prods[i];
                using (var c = new System.Data.SQLite.SQLiteConnection(conn))
                using (var cmd = new System.Data.SQLite.SQLiteCommand("insert into PKG_INFO(ProdID,CompID,CID,CPath,SID,SPath,IndPath,ProdName,PromoteName,RandID,ProdBrief,HasWX) values(@p,7,2,'01_02',5,'05','03',@name,'',@n,'brief','0');" +
                    "insert into PKG_INFO_SKU(SkuID,ProdID,SkuName) values('S1',@p,'small'),('S2',@p,'large');" +
                    "insert into PKG_INFO_PRO(ID,ProdID,SkuID,ProID,ProName,SortID,ProValue) values(@n,@p,'S1',1,'d',1,'20');" +
                    "insert into PKG_INFO_PICTURE(Id,ProdID,PicName,SortID,EntityPicPath) values(@n,@p,'front',1,'1');", c))
                {
                    c.Open();
                    cmd.Parameters.AddWithValue("@p", p);
                    cmd.Parameters.AddWithValue("@name", prodName + " " + (i + 1));
                    cmd.Parameters.AddWithValue("@n", i + 1);
                    cmd.ExecuteNonQuery();
                }
                Directory.CreateDirectory(Path.Combine(dir, "pkg", "AB", "0100", p));
                File.WriteAllText(Path.Combine(dir, "pkg", "AB", "0100", p, "logo.jpg"), p);
            }
            Directory.CreateDirectory(Path.Combine(dir, "comp", "7"));
            File.WriteAllText(Path.Combine(dir, "comp", "7", "logo.jpg"), "7");
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            string zip = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".zip");
            new FastZip().CreateZip(zip, dir, true, "");
            Directory.Delete(dir, true);
            return zip;
        }

        private string Rows(string sql)
        {
            DataTable dt = SQLiteHelper.Query("Data Source=" + Offline("offline.db"), sql).Tables[0];
            List<string> cells = new List<string>();
            foreach (DataRow dr in dt.Rows)
                cells.Add(string.Join(",", dr.ItemArray));
            return string.Join(";", cells);
        }

        private const string Counts = "select (select count(*) from CO_INFO),(select count(*) from PKG_CLASS),(select count(*) from PKG_CLASS_EXT)," +
            "(select count(*) from PKG_INDUSTRY),(select count(*) from PKG_BRANK),(select count(*) from LINK_BRANK_INDUSTRY)," +
            "(select count(*) from LINK_CLASS_BRANK),(select count(*) from LINK_CLASS_INDUSTRY),(select count(*) from PKG_INFO)," +
            "(select count(*) from PKG_INFO_SKU),(select count(*) from PKG_INFO_PRO),(select count(*) from PKG_INFO_PICTURE)";

        [Fact]
        public void ProductPackageLandsAndImportingItAgainUpdatesIt()
        {
            Assert.Equal("Product " + Prod1 + " True", sandbox.Import(Package("p" + Prod1 + ".db", "Ball bearing", Prod1)));
            Assert.Equal("1,2,1,1,1,1,1,1,1,2,1,1", Rows(Counts));
            Assert.True(File.Exists(Offline("pkg", "AB", "0100", Prod1, "logo.jpg")));

            Assert.Equal("Product " + Prod1 + " True", sandbox.Import(Package("p" + Prod1 + ".db", "Deep groove bearing", Prod1)));
            Assert.Equal("1,2,1,1,1,1,1,1,1,2,1,1", Rows(Counts));
            Assert.Equal("Deep groove bearing 1", Rows("select ProdName from PKG_INFO"));
            // The class and industry counts are the package's, not added up on each import.
            Assert.Equal("1;1;1", Rows("select ProdCount from PKG_CLASS union all select ProdCount from PKG_INDUSTRY"));
        }

        [Fact]
        public void CompanyPackageLandsAndReplacesTheCompanysProducts()
        {
            Assert.Equal("Comp 7 True", sandbox.Import(Package("c7.db", "Bearing", Prod1, Prod2)));
            Assert.Equal("1,2,1,1,1,1,1,1,2,4,2,2", Rows(Counts));
            Assert.True(File.Exists(Offline("comp", "7", "logo.jpg")));
            Assert.True(File.Exists(Offline("pkg", "AB", "0100", Prod2, "logo.jpg")));

            Assert.Equal("Comp 7 True", sandbox.Import(Package("c7.db", "Bearing", Prod2)));
            Assert.Equal(Prod2, Rows("select ProdID from PKG_INFO"));
        }

        [Fact]
        public void ACompanyPackageWhoseProductsCantBeWrittenKeepsTheCompanysProducts()
        {
            sandbox.Import(Package("c7.db", "Bearing", Prod1, Prod2));
            // A package from a server whose product table has a column this program's doesn't.
            extraSql = "alter table PKG_INFO add column Weight text;";
            Assert.Equal("Comp 7 False", sandbox.Import(Package("c7.db", "Bearing", Prod2)));
            Assert.Equal(Prod1 + ";" + Prod2, Rows("select ProdID from PKG_INFO order by ProdID"));
        }

        /// <summary>The service on a free port, and 024's client channel (frmOfflineLibrary); returns its URL.</summary>
        private string Service()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            sandbox.StartService(port);
            if (ChannelServices.GetChannel("tcp_md") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(new Hashtable { { "name", "tcp_md" }, { "connectionTimeout", 5000 } }, null), false);
            return "tcp://127.0.0.1:" + port + "/";
        }

        /// <summary>The names the browser shows for a list.</summary>
        private static string Names(List<BaseLeaf> leaves)
        {
            List<string> names = new List<string>();
            foreach (BaseLeaf leaf in leaves)
                names.Add(leaf.ViewName);
            return string.Join("|", names);
        }

        [Fact]
        public void ServiceAnswersCategoryCompanyAndProductQueries()
        {
            sandbox.Import(Package("c7.db", "Bearing", Prod1, Prod2));
            string url = Service();

            // As 024 gets its objects (RemotingObjFactory).
            PkgClassRemoting classes = (PkgClassRemoting)Activator.GetObject(typeof(PkgClassRemoting), url + "PkgClassRemoting");
            Assert.Equal("Ball bearings", Assert.Single(classes.GetAllChildrenByCPath("1")).Name);

            ComparyRemoting companies = (ComparyRemoting)Activator.GetObject(typeof(ComparyRemoting), url + "ComparyRemoting");
            Assert.Equal("Acme", companies.GetCompanyObjById(7).Name);

            ProductRemoting products = (ProductRemoting)Activator.GetObject(typeof(ProductRemoting), url + "ProductRemoting");
            int total = 1;
            Assert.Single(products.GetProductObjByProName("Bearing", 2, 1, ref total, 1));
            Assert.Equal(2, total);
            Assert.Equal("Bearing 2", products.GetProductObjById(Prod2).Name);
        }

        [Fact]
        public void SearchInAClassReturnsOnlyTheProductsNamed()
        {
            sandbox.Import(Package("c7.db", "Bearing", Prod1, Prod2));
            ProductRemoting products = (ProductRemoting)Activator.GetObject(typeof(ProductRemoting), Service() + "ProductRemoting");
            int total = 0;
            // The browser's search in the class the products are in (CPath 01_02) ...
            Assert.Equal("Bearing 2", Names(products.GetProductObjByProName("Bearing 2", 1, 10, ref total, 2)));
            // ... and the company window's, in its own class (SPath 05), of that company only.
            Assert.Equal("Bearing 2", Names(products.GetProductByIDSearch(5, 1, 10, ref total, "Bearing 2", 7)));
            Assert.Empty(products.GetProductByIDSearch(5, 1, 10, ref total, "Bearing", 8));
        }

        [Fact]
        public void AClassImportedWhileTheServiceRunsListsItsProducts()
        {
            sandbox.Import(Package("c7.db", "Bearing", Prod1));
            ProductRemoting products = (ProductRemoting)Activator.GetObject(typeof(ProductRemoting), Service() + "ProductRemoting");
            int total = 0;
            Assert.Equal("Bearing 1", Names(products.GetProductObjByProName("", 1, 10, ref total, 2)));
            // As mdofflindb imports it, in another process.
            SQLiteHelper.Execute("Data Source=" + Offline("offline.db"), "insert into PKG_CLASS(Id,PID,CPath,CName,SortID,ProdCount) values(9,0,'09','Gears',3,1);" +
                "insert into PKG_INFO(ProdID,CompID,CID,CPath,SID,SPath,IndPath,ProdName,PromoteName,RandID,ProdBrief,HasWX) values('AB0100000009',7,9,'09',5,'05','03','Spur gear','',9,'brief','0')");
            Assert.Equal("Spur gear", Names(products.GetProductObjByProName("", 1, 10, ref total, 9)));
        }
    }
}
