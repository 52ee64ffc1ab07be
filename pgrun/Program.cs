using System;
using System.IO;

namespace Galrarix.B
{
    /// <summary>
    /// 插件启动器：运行本目录下插件的 app.dll（plugin\&lt;GUID&gt;\ 或 plugin\&lt;GUID&gt;\&lt;版本&gt;\）
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // 有版本目录时，GUID 是上一级目录名
            string guid = folder.Parent.Name.Equals("plugin", StringComparison.OrdinalIgnoreCase) ? folder.Name : folder.Parent.Name;
            LocalLoader loader = new LocalLoader(guid);
            loader.LoadAssembly(Path.Combine(folder.FullName, "app.dll"));
        }
    }
}
