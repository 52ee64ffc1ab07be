using System.Drawing;

namespace Galrarix.Plugin
{
    /// <summary>
    /// A plug-in: an app.dll in plugin\&lt;GUID&gt;\ whose exported class implements this.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
        string GUID { get; }
        string Version { get; }
        string Description { get; }
        Image Icon { get; }
        void Load();
        void Run();
        void UnLoad();
    }
}
