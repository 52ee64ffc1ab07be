using System;
using System.Windows.Forms;
using Galrarix;
using Galrarix.Plugin.Old;
using SolidWorks.Interop.sldworks;

namespace Interop.Office.Core.Example
{
    /// <summary>
    /// 宿主的一例：把 SolidWorks（这里是 stubs/ 的替身，带一个新零件）交给工具集，再按工具代码打开窗口。
    /// Interop.Office.Core.Example [-list] code...   -list: print the open forms' titles and end.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            SldWorksClass sw = new SldWorksClass();
            sw.NewPart();
            SolidWorksSession.iSwApp = sw;
            bool list = args.Length > 0 && args[0] == "-list";
            foreach (string code in args)
            {
                if (code != "-list") Tools.Open(int.Parse(code));
            }
            if (list)
            {
                foreach (Form f in Application.OpenForms) Console.WriteLine(f.Text);
            }
            else if (Application.OpenForms.Count > 0)
            {
                Application.Run(Application.OpenForms[0]);
            }
        }
    }
}
