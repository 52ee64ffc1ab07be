/*
 * Starts the server side of .NET Remoting. InitialChannel opens a TCP channel and then registers
 * each service class as a singleton well-known object, with a URI equal to its class name.
 * CreateDB creates the offline database file when it does not yet exist. InitialChannel should run
 * once per process: a second call would register another channel under the default name "tcp", and
 * ChannelServices rejects duplicate channel names.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.IO;


namespace Galrarix.B.RemotingModel
{
    public class RemotingService
    {
        public bool InitialChannel(int portNumber = 9090, string bindTo = "0.0.0.0")
        {
            TcpChannel channel = new TcpChannel(new Hashtable { { "port", portNumber }, { "bindTo", bindTo } }, null, null);
            ChannelServices.RegisterChannel(channel, false);

            if (channel == null)
            {
                return false;
            }
            RegisterServiceObj();
            return true;
        }

        private void RegisterServiceObj()
        {
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ComparyRemoting), "ComparyRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(PkgClassExtRemoting), "PkgClassExtRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(PkgClassRemoting), "PkgClassRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProductPictureRemoting), "ProductPictureRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProductProRemoting), "ProductProRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProductRemoting), "ProductRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProductStuRemoting), "ProductStuRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ImageRemoting), "ImageRemoting", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(SoftRegCheckRemoting), "SoftRegCheckRemoting", WellKnownObjectMode.Singleton);
        }

        public void CreateDB(bool offline = true)
        {
            // The file name is appended directly to the startup path, with no separator added
            // here.
            String offlineDBPath = AppUtility.GetStartupPath(true) + "offline.db";

            // An existing file is left as it is, so the database is created only when the file is
            // absent. A file that exists but is empty is not rebuilt.
            if (!File.Exists(offlineDBPath))
            {
                // Passes the full path, along with whatever DataConn.GetSingle returns for the
                // same file name, to CreateDataBase.
                Offline.BLL.DataBase.CreateDataBase(offlineDBPath, DAL.DataConn.GetSingle("offline.db"));
            }
        }
    }
}
