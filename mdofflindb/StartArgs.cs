using System.Collections.Generic;
using Galrarix;

namespace OfflineLibraryDataBase
{
    /// <summary>
    /// 启动参数（002 frmDownLoad、005 frmDownloadModel、018 MainWindow 传入）：URL 编码，Tab 分隔的
    /// 压缩包路径、是否删除压缩包、是否生成模型、导入类型、配置名、"lx"，生成模型时再加参数值（名:值;名:值）
    /// </summary>
    public class StartArgs
    {
        public string ZipPath;
        public bool IsDeleteZipFile;
        public bool IsMakeModel;
        public int ImPortType;
        public string StuName;
        public Dictionary<string, string> DictionaryValues = new Dictionary<string, string>();

        public StartArgs(string arg)
        {
            string[] fields = AppUtility.UrlDecoder(arg).Split('\t');
            ZipPath = fields[0];
            IsDeleteZipFile = fields[1] == "1";
            IsMakeModel = fields[2] == "1";
            ImPortType = int.Parse(fields[3]);
            StuName = fields[4];
            if (fields.Length > 6)
            {
                foreach (string item in fields[6].Split(';'))
                {
                    if (item.IndexOf(':') > -1)
                    {
                        DictionaryValues[item.Split(':')[0]] = item.Split(':')[1];
                    }
                }
            }
        }
    }
}
