using System.Collections.Generic;

namespace Galrarix.Data
{
    /// <summary>
    /// Connection strings by key ("config", "data", "default", ...), read by the DALs through BaseDAL.ConnectionKey.
    /// </summary>
    public static class ConnectionManager
    {
        private static readonly Dictionary<string, string> connections = new Dictionary<string, string>();

        public static void Add(string key, string connectionString)
        {
            lock (connections)
                connections[key] = connectionString;
        }

        public static string Get(string key)
        {
            lock (connections)
            {
                string conn;
                if (!connections.TryGetValue(key, out conn))
                    throw new KeyNotFoundException("No connection is registered under the key '" + key + "'.");
                return conn;
            }
        }

        public static void Delete(string key)
        {
            lock (connections)
                connections.Remove(key);
        }
    }
}
