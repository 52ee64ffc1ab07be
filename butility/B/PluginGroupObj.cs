/*
 * Plain data holder for a plugin group's ID, sort order, name and default-group flag.
 */
using Galrarix;

namespace Galrarix.B
{
    public class PluginGroupObj
    {
        public int ID { set; get; }
        public int SortID { set; get; }
        public string GroupName { set; get; }
        public bool IsDefaultGroup { set; get; }
    }
}
