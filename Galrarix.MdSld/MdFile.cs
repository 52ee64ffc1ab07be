using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using MdFile;

namespace Galrarix
{
    /// <summary>
    /// 模型包（.md 文件）：产品的模型文件和各 SKU 的加密参数表，布局见 MdFile.PackageEntries。
    /// WriteFiles 把模型文件写到该 SKU 的临时目录，OpenModel 再从那里打开主文件。
    /// </summary>
    public class MdFile
    {
        public string prodId;
        public string prodName;
        private string mdPath;
        private string tempPath;
        private string mainFile;

        public MdFile(string prodId, string prodName, string mdPath)
        {
            this.prodId = prodId;
            this.prodName = prodName;
            this.mdPath = mdPath;
        }

        /// <summary>
        /// 临时目录（WriteFiles 之后）
        /// </summary>
        public string GetTempPath { get { return tempPath; } }

        /// <summary>
        /// 主文件的完整路径（WriteFiles 之后）
        /// </summary>
        public string GetMainFile { get { return mainFile; } }

        /// <summary>
        /// 模型包的版本号；包损坏或不完整时抛出异常
        /// </summary>
        public string GetFileVerison()
        {
            return ReadText(PackageEntries.Version).Trim();
        }

        /// <summary>
        /// 把 files/ 下的模型文件写到 %TEMP%\mdfile\产品ID\SKU\
        /// </summary>
        public void WriteFiles(string skuName)
        {
            string dir = skuName;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                dir = dir.Replace(c, '_');
            }
            tempPath = Path.GetFullPath(Path.Combine(Path.Combine(Path.GetTempPath(), "mdfile"), Path.Combine(prodId, dir)));
            Directory.CreateDirectory(tempPath);
            using (ZipArchive zip = Open())
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (!entry.FullName.StartsWith(PackageEntries.Files) || entry.Name == "")
                        continue;
                    string file = Path.GetFullPath(Path.Combine(tempPath, entry.FullName.Substring(PackageEntries.Files.Length)));
                    // 不写到临时目录之外
                    if (!file.StartsWith(tempPath + Path.DirectorySeparatorChar))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    using (Stream from = entry.Open())
                    using (FileStream to = File.Create(file))
                    {
                        from.CopyTo(to);
                    }
                }
            }
            mainFile = Path.Combine(tempPath, ReadText(PackageEntries.Main).Trim());
        }

        /// <summary>
        /// SKU 的加密数据：[0] 参数表，[1] 部件配置表（装配体才有）
        /// </summary>
        public IList<string> GetSkuInfo(string skuName)
        {
            foreach (string line in ReadText(PackageEntries.Sku).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('\t');
                if (fields[0] == skuName)
                {
                    return new List<string>(fields).GetRange(1, fields.Length - 1);
                }
            }
            throw new Exception("模型包中没有此SKU：" + skuName);
        }

        private ZipArchive Open()
        {
            return new ZipArchive(File.OpenRead(mdPath), ZipArchiveMode.Read);
        }

        private string ReadText(string name)
        {
            using (ZipArchive zip = Open())
            {
                ZipArchiveEntry entry = zip.GetEntry(name);
                if (entry == null)
                {
                    throw new Exception("模型包不完整，缺少" + name);
                }
                using (StreamReader reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}

namespace MdFile
{
    /// <summary>
    /// 模型包（.md）是一个 zip 文件，含以下条目：
    /// version.txt 版本号（整数）；main.txt 主文件名（相对 files/）；files/ 模型文件；
    /// sku.txt 每行一个 SKU：SKU名称 \t 加密的参数表 [\t 加密的部件配置表]。
    /// 参数表是 DataTable（列 TypeName、Name、valu）带架构写出的 XML，再经 AES256 加密（见 Galrarix.Encrypt.AES256）。
    /// </summary>
    public static class PackageEntries
    {
        public const string Version = "version.txt";
        public const string Main = "main.txt";
        public const string Files = "files/";
        public const string Sku = "sku.txt";
    }
}
