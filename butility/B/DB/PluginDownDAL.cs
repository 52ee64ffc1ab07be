using System.Data;
using Galrarix.Data;

namespace Galrarix.B.DB
{
    /// <summary>
    /// The plug-in download log (md_plugin_down in config.db).
    /// </summary>
    internal class PluginDownDAL : LocalBaseDAL
    {
        public override string TableName
        {
            get { return "md_plugin_down"; }
        }

        public override string ConnectionKey
        {
            get { return "config"; }
        }

        protected override void ExecutUpgrade()
        {
        }
    }
}
