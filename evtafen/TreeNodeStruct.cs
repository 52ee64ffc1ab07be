/*
 * Plain holder of four string values (type, id, name, path), filled either through the
 * four-argument constructor or by setting the properties.
 */
using System;

namespace Galrarix.B
{
    public class TreeNodeStruct
    {
        public TreeNodeStruct(string type, string id, string pname, string path)
        {
            this.Type = type;
            this.ID = id;
            this.PName = pname;
            this.Path = path;
        }
        public TreeNodeStruct()
        {
        }
        public string Type { get; set; }
        public string ID { get; set; }
        public string PName { get; set; }
        public string Path { get; set; }
    }
}
