// Stand-in for SolidWorks' model files: SolidWorks can't be had here, and neither can its file formats. The
// stand-in reads and saves its documents as UTF-8 text, one tab-separated record a line ('#' starts a comment):
//   type      <1 part | 2 assembly | 3 drawing>                       (first line)
//   config    <name>                                                   (the first one is active)
//   feature   <name> <type name>
//   dim       <name@feature> <kind 1 length | 2 angle | 3 integer> <value in m / rad>
//   value     <config> <name@feature> <value>                          (a configuration's own value)
//   suppress  <config> <feature>
//   prop      <config, empty = document> <name> <type> <text>
//   material  <config> <name>
//   comp      <config> <component name> <file> <referenced config> <1 = suppressed>
//   view      <model file> <config>                                    (drawing)
//   sheet     <paper size> <width m> <height m>                        (drawing)
//   equation  <text> <value>
// Files are named relative to the file's own folder. Saving as a picture (.jpg, .jpeg, .png, .bmp) writes a blank
// picture, since the stand-in has no view to draw.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    internal static class DocFile
    {
        internal static Doc Read(SldWorksClass app, string path)
        {
            string dir = Path.GetDirectoryName(path);
            Doc doc = null;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] f = line.Split('\t');
                switch (f[0])
                {
                    case "type": doc = Doc.Create(app, int.Parse(f[1])); break;
                    case "config": doc.configs.Add(new Config(doc, f[1])); break;
                    case "feature": doc.features.Add(new Feat(doc, f[1], f[2])); break;
                    case "dim":
                        Feat feat = doc.features.Find(x => x.name == f[1].Substring(f[1].IndexOf('@') + 1));
                        feat.dims.Add(new Dim(feat, f[1], int.Parse(f[2]), Number(f[3])));
                        break;
                    case "value": doc.ConfigByName(f[1]).values[f[2]] = Number(f[3]); break;
                    case "suppress": doc.ConfigByName(f[1]).suppressed.Add(f[2]); break;
                    case "prop": doc.Manager(f[1]).Add2(f[2], int.Parse(f[3]), f[4]); break;
                    case "material": doc.ConfigByName(f[1]).material = f[2]; break;
                    case "comp":
                        doc.ConfigByName(f[1]).comps.Add(new Comp(doc, f[2], Path.Combine(dir, f[3]), f[4],
                            (int)(f[5] == "1" ? swComponentSuppressionState_e.swComponentSuppressed : swComponentSuppressionState_e.swComponentResolved)));
                        break;
                    case "view": ((DrawDoc)doc).views.Add(new DView((DrawDoc)doc, Path.Combine(dir, f[1]), f[2])); break;
                    case "sheet": ((DrawDoc)doc).sheet = new Sht(int.Parse(f[1]), Number(f[2]), Number(f[3])); break;
                    case "equation":
                        doc.equations.Add(f[1]);
                        doc.equationValues.Add(Number(f[2]));
                        break;
                }
            }
            doc.active = doc.configs[0];
            doc.path = path;
            doc.title = Path.GetFileName(path);
            return doc;
        }

        internal static void Write(Doc doc, string path)
        {
            string dir = Path.GetDirectoryName(path);
            List<string> lines = new List<string>();
            lines.Add("type\t" + doc.type);
            List<Config> configs = new List<Config> { doc.active };
            configs.AddRange(doc.configs.FindAll(c => c != doc.active));
            foreach (Config c in configs)
                lines.Add("config\t" + c.name);
            foreach (Feat feat in doc.features)
            {
                lines.Add("feature\t" + feat.name + "\t" + feat.typeName);
                foreach (Dim dim in feat.dims)
                    lines.Add("dim\t" + dim.name + "\t" + dim.kind + "\t" + Text(dim.defaultValue));
            }
            foreach (Props.Prop p in doc.props.list)
                lines.Add("prop\t\t" + p.name + "\t" + p.type + "\t" + p.value);
            foreach (Config c in configs)
            {
                foreach (KeyValuePair<string, double> v in c.values)
                    lines.Add("value\t" + c.name + "\t" + v.Key + "\t" + Text(v.Value));
                foreach (string s in c.suppressed)
                    lines.Add("suppress\t" + c.name + "\t" + s);
                foreach (Props.Prop p in c.props.list)
                    lines.Add("prop\t" + c.name + "\t" + p.name + "\t" + p.type + "\t" + p.value);
                if (c.material != "")
                    lines.Add("material\t" + c.name + "\t" + c.material);
                foreach (Comp m in c.comps)
                    lines.Add("comp\t" + c.name + "\t" + m.name2 + "\t" + Name(dir, m.path) + "\t" + m.refConfig + "\t" + (m.IsSuppressed() ? "1" : "0"));
            }
            DrawDoc drawing = doc as DrawDoc;
            if (drawing != null)
            {
                foreach (DView v in drawing.views)
                    lines.Add("view\t" + Name(dir, v.model) + "\t" + v.config);
                if (drawing.sheet != null)
                    lines.Add("sheet\t" + drawing.sheet.paper + "\t" + Text(drawing.sheet.width) + "\t" + Text(drawing.sheet.height));
            }
            for (int i = 0; i < doc.equations.Count; i++)
                lines.Add("equation\t" + doc.equations[i] + "\t" + Text(doc.equationValues[i]));
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        internal static bool IsImage(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp";
        }

        internal static void WriteImage(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            using (Bitmap bmp = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                bmp.Save(path, ext == ".png" ? ImageFormat.Png : ext == ".bmp" ? ImageFormat.Bmp : ImageFormat.Jpeg);
            }
        }

        private static string Name(string dir, string file)
        {
            return string.Equals(Path.GetDirectoryName(file), dir, System.StringComparison.OrdinalIgnoreCase) ? Path.GetFileName(file) : file;
        }

        private static double Number(string text) { return double.Parse(text, CultureInfo.InvariantCulture); }

        private static string Text(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }
    }
}
