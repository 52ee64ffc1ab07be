using System.Data;
using System.IO;

namespace Galrarix.Unitly
{
    public static class Serialize
    {
        /// <summary>
        /// 还原由 DataTable.WriteXml(..., XmlWriteMode.WriteSchema) 写出的表
        /// </summary>
        public static DataTable DeserializeDataTable(string xml)
        {
            DataTable dt = new DataTable();
            dt.ReadXml(new StringReader(xml));
            return dt;
        }
    }
}
