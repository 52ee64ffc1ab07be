/*
 * Supplies a plugin whose name, description, identifier and version are fixed strings, whose icon
 * is read from app.png in the assembly's folder, and whose Run calls Tools.Open; Load and UnLoad
 * do nothing.
 */
using System;
using Galrarix.Plugin;
using Galrarix.Plugin.Old;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace Galrarix.Plugin.Tools.OnlineAccessories
{
    public class OnlineAccessories : IPlugin
    {
        public string Description
        {
            get { return "包含机械行业各种配件模型，如气动元件、液压元件、电机、泵类、轴承、阀门、仪器仪表等23大类配件模型。"; }
        }

        public string GUID
        {
            get { return "0108"; }
        }

        public Image Icon
        {
            get
            {
                string str = Assembly.GetExecutingAssembly().CodeBase;
                str = str.Substring(8, str.Length - 8);
                string[] urlarr = str.Split('/');
                string filepath = "";
                // Rejoins all segments but the last, dropping the assembly file name: "C:/p/a.dll"
                // gives "C:/p/".
                for (int i = 0; i < urlarr.Length - 1; i++)
                {
                    filepath += urlarr[i] + "/";
                }
                string filename = filepath.ToString() + @"\app.png"; ;
                Image iftImg;
                using (FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
                using (Image srcImg = System.Drawing.Image.FromStream(fs))
                {
                    // Copying into a new Bitmap lets the stream and source image be disposed,
                    // since an image from Image.FromStream needs its stream kept open.
                    iftImg = new Bitmap(srcImg);
                }
                return iftImg;
            }
        }

        public string Name
        {
            get { return "在线配件"; }
        }

        public string Version
        {
            get { return "1.0.0"; }
        }

        public void Load()
        {

        }

        public void Run()
        {
            Galrarix.Plugin.Old.Tools.Open(103);
        }

        public void UnLoad()
        {
            
        }
    }
}
