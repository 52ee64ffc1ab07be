/*
 * Loads a tools assembly from the application's tools folder on first use, asks a static method in
 * it to build a form for an integer tag, and shows that form centered. The loaded type is cached
 * statically, so later calls skip the load.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Galrarix.Plugin.Old
{
    public class Tools
    {
        private static Type assemblyType = null;
        /// <summary>
        /// Returns false after a message only when the file is missing, leaving the cache null so
        /// the next call checks again.
        /// </summary>
        private static bool InitMdTools()
        {
            if (assemblyType == null)
            {
                string path = Application.StartupPath + "\\tools\\Interop.Office.Core.dll";

                if (!File.Exists(path))
                {
                    MessageBox.Show("未安装Zentor工具集，请安装后重试！");
                    return false;
                }
                Assembly ass = Assembly.LoadFile(path);

                assemblyType = ass.GetType("xKWk5UbQVFJ3ij4qndu.x0mcr2397b736a2a3");
            }

            return true;
        }

        /// <summary>
        /// Tags 0, 63, 64 and 68 return before any assembly load.
        /// </summary>
        public static void Open(int tag)
        {
            try
            {
                if (tag == 0)
                {
                    return;
                }
                if (tag == 64)
                {
                    return;
                }
                if (tag == 63)
                {
                    return;
                }
                if (tag == 68)
                {
                    return;
                }
                if (!InitMdTools())
                {
                    return;
                }
                object obj = assemblyType.InvokeMember("x0trf2396b736a2a3", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null,
                    null, new object[] { tag, true });
                // A null result shows nothing.
                if (obj != null)
                {
                    Form form = obj as Form;

                    form.StartPosition = FormStartPosition.CenterScreen;

                    form.Show();
                }
            }
            catch (Exception ex)
            {
                // Load and invocation errors are shown in a message box, not thrown to the caller.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
