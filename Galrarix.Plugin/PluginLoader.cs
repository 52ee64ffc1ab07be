using System;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Galrarix.Plugin
{
    /// <summary>
    /// Reads a plug-in dll: the first exported class that implements IPlugin.
    /// </summary>
    public class PluginLoader
    {
        private readonly IPlugin plugin;

        public PluginLoader(string dllPath)
        {
            Type type = Assembly.LoadFrom(dllPath).GetExportedTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            plugin = (IPlugin)Activator.CreateInstance(type);
        }

        public string GUID { get { return plugin.GUID; } }
        public string Name { get { return plugin.Name; } }
        public string Description { get { return plugin.Description; } }
        public string Version { get { return plugin.Version; } }
        public Image Icon { get { return plugin.Icon; } }
    }
}
