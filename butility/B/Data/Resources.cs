using System.Drawing;

namespace Galrarix.B.Data
{
    /// <summary>
    /// The icons of the built-in tools, embedded beside this file.
    /// </summary>
    public static class Resources
    {
        public static Image tool_gbj { get { return Get("tool_gbj"); } }
        public static Image tool_sx { get { return Get("tool_sx"); } }
        public static Image tool_zxpj { get { return Get("tool_zxpj"); } }
        public static Image tool_lxpj { get { return Get("tool_lxpj"); } }

        private static Image Get(string name)
        {
            return Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("Galrarix.B.Data." + name + ".png"));
        }
    }
}
