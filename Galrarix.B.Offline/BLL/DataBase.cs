/*
 * Creates a new SQLite database file and builds the offline schema in it: twelve tables plus the
 * viewCompanyClass view that ComparyBLL queries. The DDL strings are fixed at class level, and
 * CreateDataBase runs them one after another through SQLiteHelper.
 */
using System.Linq;
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;
namespace Galrarix.B.Offline.BLL
{
    public class DataBase
    {
        #region 字符串定义区
        /// <summary>
        /// Id is an AUTOINCREMENT primary key; RandID is the column ComparyBLL sorts companies by.
        /// </summary>
        private static string CO_INFO = "CREATE TABLE[CO_INFO]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[Melvaria]text(12),[CompName]text(150),[Province]text(20),[City]text(20),[District]text(20),[PostCode]text(6),[Address]text(150),[MainUser]text(30),[Phone]text,[EMail]text(150),[Tel]text(20),[Fax]text,[MainProduct]text,[AppArea]text,[Remark]text(300),[Domain]text(50),[JoinLevel]text,[CreateDate]text,[CreateUser]integer,[State]text,[RandID]integer,[ProdCount]integer)";
        private static string LINK_BRANK_INDUSTRY = "CREATE TABLE[LINK_BRANK_INDUSTRY]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[BkID]integer NOT NULL,[IndID]text,[IndPath]text)";
        private static string LINK_CLASS_BRANK = "CREATE TABLE[LINK_CLASS_BRANK]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[CID]integer NOT NULL,[CPath]text(50),[BkID]integer)";
        private static string LINK_CLASS_INDUSTRY = "CREATE TABLE[LINK_CLASS_INDUSTRY]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[CID]integer NOT NULL,[CPath]text(50),[IndID]text,[IndPath]text(50))";
        private static string PKG_BRANK = "CREATE TABLE[PKG_BRANK]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[BkName]text(50),[BkIntro]text(500),[State]text(1),[CreateDate]datetime,[CreateUser]integer,[BkKey]text,[ProdCount]integer)";
        /// <summary>
        /// PKG_CLASS has no primary key, and neither do PKG_CLASS_EXT, PKG_INFO, PKG_INFO_PRO or
        /// PKG_INFO_SKU. Their Id values are whatever the inserted rows carry, and the schema does
        /// not reject duplicates.
        /// </summary>
        private static string PKG_CLASS = "CREATE TABLE[PKG_CLASS]([Id]integer NOT NULL,[PID]integer,[CPath]text(50),[CName]text(50),[CKey]text(150),[SortID]integer,[CreateDate]datetime,[CreateUser]text,[HaveChild]text(1),[State]text(1),[ProdCount]integer)";
        private static string PKG_CLASS_EXT = "CREATE TABLE[PKG_CLASS_EXT]([Id]integer NOT NULL,[PID]integer NOT NULL,[CompID]integer,[SPath]text(50),[SName]text(50),[SKey]text(150),[SortID]integer,[CreateDate]datetime,[CreateUser]integer,[HaveChild]text(1),[ProdCount]integer)";
        private static string PKG_INDUSTRY = "CREATE TABLE[PKG_INDUSTRY]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[PID]integer NOT NULL,[IndPath]text(50),[IndName]text(50),[IndKey]text(150),[SortID]integer,[CreateDate]datetime,[CreateUser]integer,[HaveChild]text,[State]text,[ProdCount]integer)";
        private static string PKG_INFO = "CREATE TABLE[PKG_INFO]([ProdID]text(12)NOT NULL,[CompID]integer,[CID]integer,[CPath]text(50),[SID]integer,[SPath]text(50),[BkID]text,[IndID]text,[IndPath]text(50),[ProdName]text(150),[PromoteName]text(150),[CreateDate]text,[CreateUser]text,[PublishDate]text,[PublishUser]integer,[RandID]integer,[HasParamRef]text(1),[ProdBrief]text,[HasWX]text,[ProdType]text)";
        private static string PKG_INFO_PICTURE = "CREATE TABLE[PKG_INFO_PICTURE]([Id]integer NOT NULL PRIMARY KEY AUTOINCREMENT,[ProdID]text(12)NOT NULL,[PicName]text(150),[PicPath]text,[State]text(1),[SortID]integer,[EntityPicPath]text(150))";
        private static string PKG_INFO_PRO = "CREATE TABLE[PKG_INFO_PRO]([ID]integer NOT NULL,[ProdID]text NOT NULL,[SkuID]text(4),[ProID]integer,[ProName]text(50),[ProKind]text(1),[SortID]integer,[ProValue]text(150),[ProSource]text(1),[ProName2]text(50))";
        private static string PKG_INFO_SKU = "CREATE TABLE[PKG_INFO_SKU]([SkuID]varchar(4)NOT NULL,[ProdID]varchar NOT NULL,[SkuName]nvarchar(254),[CreateDate]datetime,[CreateUser]integer,[Sales]integer,[State]varchar(1))";
        /// <summary>
        /// Because of the inner joins, a company appears only when it has a PKG_INFO row whose CID
        /// names a class, and it appears once per such row; ComparyBLL's group by compName
        /// collapses these repeats. The class ID is renamed classId, so a bare id in the view
        /// refers to CO_INFO's Id.
        /// </summary>
        private static string PKG_VIEWCOMPANYCLASS = "CREATE VIEW [viewCompanyClass] AS select a.ID classId,a.cpath,c.* from pkg_class a inner join pkg_info b on a.ID= b.CID inner join  Co_Info c on b.CompID= c.ID"; 
        #endregion
        /// <summary>
        /// connStr must open the file at dbPath for the tables to land there, because CreateFile
        /// only makes the file. SQLiteHelper.ConnectionString is static, so later SQLiteHelper
        /// calls use this database until something reassigns it.
        /// </summary>
        public static void CreateDataBase(string dbPath,string connStr)
        {
            SQLiteConnection.CreateFile(dbPath);
            var conn = new System.Data.SQLite.SQLiteConnection(connStr);
            conn.Open();
            SQLiteHelper.ConnectionString = connStr;
            SQLiteHelper.Execute(CO_INFO);
            SQLiteHelper.Execute(PKG_INFO);
            SQLiteHelper.Execute(PKG_INFO_PICTURE);
            SQLiteHelper.Execute(PKG_INFO_SKU);
            SQLiteHelper.Execute(PKG_INFO_PRO);
            SQLiteHelper.Execute(PKG_CLASS);
            SQLiteHelper.Execute(PKG_CLASS_EXT);
            SQLiteHelper.Execute(PKG_BRANK);
            SQLiteHelper.Execute(PKG_INDUSTRY);
            SQLiteHelper.Execute(LINK_BRANK_INDUSTRY);
            SQLiteHelper.Execute(LINK_CLASS_INDUSTRY);
            SQLiteHelper.Execute(LINK_CLASS_BRANK);
            // The view is created last, after CO_INFO, PKG_INFO and PKG_CLASS, which it reads
            // from, exist.
            SQLiteHelper.Execute(PKG_VIEWCOMPANYCLASS);
            conn.Close();
        }
    }
}
