/*
 * Reads and writes the application's stored configuration through SystemConfigDAL, treating the
 * first row of the returned table as the whole configuration. Each getter queries the data layer
 * fresh, since nothing is cached here. Each setter builds a list of column/value pairs and hands
 * it to Save, which updates the row or inserts it when none was affected. Several flags use 0 to
 * mean on: GetProxy reads StartProxy "0" as proxy enabled, and AutoLogin is stored as 0 for true.
 */
using System.Collections.Generic;
using System.Data;

namespace Galrarix.B
{
    public class SystemConfig
    {
        /// <summary>
        /// Returns the unfiltered query result; every other getter here runs the same query and
        /// reads only Tables[0].Rows[0].
        /// </summary>
        public static DataSet GetConfigInfo()
        {
            return new B.DB.SystemConfigDAL().GetList(null);
        }

        /// <summary>
        /// Writes the HTTP and proxy settings in a single Save, so one update or insert covers all
        /// ten columns together; StartHttp and StartProxy are stored as given, with 0 meaning
        /// started.
        /// </summary>
        public static bool SaveProxy(SystemConfigObj obj)
        {
            List<Galrarix.Data.Col> cols = new List<Galrarix.Data.Col>();
            cols.Add(new Galrarix.Data.Col("HttpAddress", obj.HttpAddress));
            cols.Add(new Galrarix.Data.Col("HttpPort", obj.HttpPort));
            cols.Add(new Galrarix.Data.Col("HttpUser", obj.HttpUser));
            cols.Add(new Galrarix.Data.Col("HttpPass", obj.HttpPass));
            cols.Add(new Galrarix.Data.Col("StartHttp", obj.StartHttp));
            cols.Add(new Galrarix.Data.Col("ProxyAddress", obj.ProxyAddress));
            cols.Add(new Galrarix.Data.Col("ProxyPort", obj.ProxyPort));
            cols.Add(new Galrarix.Data.Col("ProxyUser", obj.ProxyUser));
            cols.Add(new Galrarix.Data.Col("ProxyPass", obj.ProxyPass));
            cols.Add(new Galrarix.Data.Col("StartProxy", obj.StartProxy));
            return Save(cols);
        }

        public static SystemConfigObj GetProxy()
        {
            SystemConfigObj obj = null;
            DataSet ds = new B.DB.SystemConfigDAL().GetList(null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                // The proxy is returned only when StartProxy is the string "0"; any other value,
                // including the constructor default of 1, leaves obj null, so callers must treat
                // null as no proxy.
                if (dt.Rows[0]["StartProxy"] != null && dt.Rows[0]["StartProxy"].ToString() == "0")
                {
                    obj = new SystemConfigObj();
                    obj.ProxyAddress = MdConvert.ToString(dt.Rows[0]["ProxyAddress"], "");
                    obj.ProxyPort = MdConvert.ToInt32(dt.Rows[0]["ProxyPort"], 0);
                    obj.ProxyUser = MdConvert.ToString(dt.Rows[0]["ProxyUser"], "");
                    obj.ProxyPass = MdConvert.ToString(dt.Rows[0]["ProxyPass"], "");
                }
            }
            return obj;
        }

        public static bool SaveAutoLogin(bool isAutoLogin)
        {
            List<Galrarix.Data.Col> cols = new List<Galrarix.Data.Col>();
            // Inverted encoding: true is stored as 0 and false as 1, matching IsAutoLogin, which
            // reads 0 as on.
            cols.Add(new Galrarix.Data.Col("AutoLogin", isAutoLogin ? 0 : 1));
            return Save(cols);
        }

        public static bool IsAutoLogin()
        {
            DataSet ds = new B.DB.SystemConfigDAL().GetList(null);
            // No row gives false, and the fallback of 1 passed for an unconvertible value also
            // reads as off.
            if (ds.Tables[0].Rows.Count > 0 && MdConvert.ToInt32(ds.Tables[0].Rows[0]["AutoLogin"], 1) == 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsSetPlugin()
        {
            DataSet ds = new B.DB.SystemConfigDAL().GetList(null);
            // Unlike AutoLogin this flag uses 1 for set; a missing row or the fallback of 0 gives
            // false.
            if (ds.Tables[0].Rows.Count > 0 && MdConvert.ToInt32(ds.Tables[0].Rows[0]["IsSetPlugin"], 0) == 1)
            {
                return true;
            }
            return false;
        }

        public static bool UpdateSetPlugin(bool isset)
        {
            List<Galrarix.Data.Col> cols = new List<Galrarix.Data.Col>();
            cols.Add(new Galrarix.Data.Col("IsSetPlugin", isset ? 1 : 0));
            return Save(cols);
        }

        public static bool IsUpdateVer(string ver)
        {
            DataSet ds = new B.DB.SystemConfigDAL().GetList(null);
            // Plain string equality with the stored value; a DBNull cell turns into an empty
            // string through ToString, so only ver "" matches an empty column.
            if (ds.Tables[0].Rows.Count > 0 && MdConvert.ToString(ds.Tables[0].Rows[0]["UpdateVer"].ToString(), "") == ver)
            {
                return true;
            }
            return false;
        }

        public static bool UpdateUpdateVer(string ver)
        {
            List<Galrarix.Data.Col> cols = new List<Galrarix.Data.Col>();
            cols.Add(new Galrarix.Data.Col("UpdateVer", ver));
            return Save(cols);
        }

        /// <summary>
        /// Tries an update first and inserts only when no row was affected. For example, with an
        /// empty table the update returns 0, Add creates the row, and success means Add reported
        /// more than 0 rows. Any nonzero update count returns true without an insert, and an insert
        /// carries only the columns passed in cols.
        /// </summary>
        private static bool Save(List<Galrarix.Data.Col> cols)
        {
            B.DB.SystemConfigDAL dal = new B.DB.SystemConfigDAL();
            int count = dal.Update(cols);
            if (count == 0)
            {
                return dal.Add(cols) > 0;
            }
            return true;
        }
    }

    /// <summary>
    /// Carrier for configuration values; the constructor sets StartHttp and StartProxy to 1, which
    /// under the 0-means-on rule leaves both off until changed.
    /// </summary>
    public class SystemConfigObj
    {
        public SystemConfigObj()
        {
            this.StartHttp = 1;
            this.StartProxy = 1;
        }

        public int ID { get; set; }
        public int AutoLogin { get; set; }
        public int AutoRun { get; set; }
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPass { get; set; }
        public string HttpAddress { get; set; }
        public int HttpPort { get; set; }
        public string HttpUser { get; set; }
        public string HttpPass { get; set; }
        public int StartProxy { get; set; }
        public int StartHttp { get; set; }
        public string DbVersion { get; set; }
    }
}
