using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Galrarix;
using MdFile;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace MdSld.Tests
{
    /// <summary>SolidWorksSession.OpenModel on a model package made here, with the SolidWorks stand-in as the host.</summary>
    public class OpenModelTests : IDisposable
    {
        private readonly string prodId = Guid.NewGuid().ToString("N");
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mdsld-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
            Directory.Delete(Path.Combine(Path.GetTempPath(), "mdfile", prodId), true);
        }

        [Fact]
        public void OpenModel_BuildsThePartOfTheSku_WithPassedValuesOverTheFormula()
        {
            // D3 is a linear dimension and A1 an angle, as Dimension.GetType() reports them.
            string part = "type\t1\nconfig\tDefault\nfeature\tSketch1\tProfileFeature\ndim\tD1@Sketch1\t0\t0.05\ndim\tD2@Sketch1\t0\t0.03\n"
                + "dim\tD3@Sketch1\t1\t0.02\ndim\tA1@Sketch1\t2\t0.5\n"
                + "feature\tBoss-Extrude1\tExtrusion\ndim\tD1@Boss-Extrude1\t0\t0.01\nfeature\tFillet1\tFillet\nfeature\tCut-Extrude1\tICE\n"
                + "suppress\tDefault\tCut-Extrude1\n";
            string md = Package("part.sldprt", part,
                "A-100\t" + Formula("FeatureType", "Fillet1", "", "DimensionType", "D1@Sketch1", "100", "DimensionType", "D2@Sketch1", "60",
                    "DimensionType", "D3@Sketch1", "30", "DimensionType", "A1@Sketch1", "45",
                    "DimensionType", "D1@Boss-Extrude1", "20", "CustomPropertyName", "材料", "Q235"),
                "B-200\t" + Formula("FeatureType", "Cut-Extrude1", "", "DimensionType", "D1@Sketch1", "200", "CustomPropertyName", "材料", "45#"));

            ModelDoc2 doc = Open(md, "A-100", new Dictionary<string, string> { { "D1", "120" }, { "D2", "abc" } });

            Assert.Equal(new[] { "A-100" }, (string[])doc.GetConfigurationNames());
            Assert.True(FeatureNamed(doc, "Fillet1").IsSuppressed());
            Assert.False(FeatureNamed(doc, "Cut-Extrude1").IsSuppressed());
            // The values are read by the name before '@', so "D1" takes both D1 dimensions; "abc" is not a number.
            Assert.Equal(120.0, ((Dimension)doc.Parameter("D1@Sketch1")).GetValue2("A-100"), 6);
            Assert.Equal(120.0, ((Dimension)doc.Parameter("D1@Boss-Extrude1")).GetValue2("A-100"), 6);
            Assert.Equal(60.0, ((Dimension)doc.Parameter("D2@Sketch1")).GetValue2("A-100"), 6);
            Assert.Equal(30.0, ((Dimension)doc.Parameter("D3@Sketch1")).GetValue2("A-100"), 6);
            Assert.Equal(45.0, ((Dimension)doc.Parameter("A1@Sketch1")).GetValue2("A-100"), 6);
            CustomPropertyManager props = doc.Extension.get_CustomPropertyManager("A-100");
            Assert.Equal("Q235", Value(props, "材料"));
            Assert.Equal("法兰", Value(props, "CustomPropertyName"));
            Assert.Equal("A-100", Value(props, "SkuName"));
        }

        [Fact]
        public void OpenModel_Assembly_SuppressesListedComponentsAndSetsTheirConfigurations()
        {
            string asm = "type\t2\nconfig\tDefault\nfeature\tFront\tRefPlane\n"
                + "comp\tDefault\tbolt<1\tbolt.sldprt\tM8\t1\ncomp\tDefault\tnut<1\tnut.sldprt\tM8\t0\n";
            string md = Package("asm.prtdot", asm,
                "K-1\t" + Formula("FeatureType", "@nut<1>", "", "CustomPropertyName", "规格", "M10") + "\t" + Formula("Component", "@bolt<1>", "M10"));

            ModelDoc2 doc = Open(md, "K-1", null);

            object[] comps = (object[])((AssemblyDoc)doc).GetComponents(false);
            Component2 bolt = (Component2)comps[0], nut = (Component2)comps[1];
            Assert.False(bolt.IsSuppressed());
            Assert.Equal("M10", bolt.ReferencedConfiguration);
            Assert.True(nut.IsSuppressed());
            Assert.Equal("M10", Value(doc.Extension.get_CustomPropertyManager("K-1"), "规格"));
        }

        private ModelDoc2 Open(string md, string sku, Dictionary<string, string> values)
        {
            SolidWorksSession.iSwApp = new SldWorksClass();
            Galrarix.MdFile mdFile = new Galrarix.MdFile(prodId, "法兰", md);
            Assert.Equal("3", mdFile.GetFileVerison());
            mdFile.WriteFiles(sku);
            SolidWorksSession.OpenModel(mdFile, sku, values);
            return (ModelDoc2)SolidWorksSession.iSwApp.ActiveDoc;
        }

        private static Feature FeatureNamed(ModelDoc2 doc, string name)
        {
            Feature feat = (Feature)doc.FirstFeature();
            while (feat.Name != name)
                feat = (Feature)feat.GetNextFeature();
            return feat;
        }

        private static string Value(CustomPropertyManager props, string name)
        {
            string value, resolved;
            props.Get2(name, out value, out resolved);
            return value;
        }

        /// <summary>A parameter table (TypeName, Name, valu triples) as the package holds it: schema XML, AES-256 with the code's key.</summary>
        private static string Formula(params string[] cells)
        {
            DataTable dt = new DataTable("formula");
            dt.Columns.Add("TypeName");
            dt.Columns.Add("Name");
            dt.Columns.Add("valu");
            for (int i = 0; i < cells.Length; i += 3)
                dt.Rows.Add(cells[i], cells[i + 1], cells[i + 2]);
            StringWriter xml = new StringWriter();
            dt.WriteXml(xml, XmlWriteMode.WriteSchema);
            byte[] plain = Encoding.UTF8.GetBytes(xml.ToString());
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("YOUR_DECRYPTION_KEY"));
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        private string Package(string mainFile, string model, params string[] skuLines)
        {
            Directory.CreateDirectory(folder);
            string md = Path.Combine(folder, "法兰.md");
            using (ZipArchive zip = new ZipArchive(File.Create(md), ZipArchiveMode.Create))
            {
                Entry(zip, PackageEntries.Version, "3");
                Entry(zip, PackageEntries.Main, mainFile);
                Entry(zip, PackageEntries.Files + mainFile, model);
                Entry(zip, PackageEntries.Sku, string.Join("\n", skuLines));
            }
            return md;
        }

        private static void Entry(ZipArchive zip, string name, string text)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write(text);
        }
    }
}
