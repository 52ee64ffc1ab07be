/*
 * Models a folder grouping: a ClassForder with an Id and Title owns a list of ProductFolder
 * entries, and each entry carries an ID, Title, icon URL and object type.
 */
using System.Collections.Generic;

namespace Galrarix.B.Offline.Plgin
{
    public class ClassForder
    {
        public string Id { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// The list is created once per instance and exposed only through a getter, so callers add
        /// entries to this same list rather than replace it.
        /// </summary>
        private List<ProductFolder> m_lst = new List<ProductFolder>();

        public List<ProductFolder> ChildrenFolder
        {
            get { return m_lst; }
        }
    }

    public class ProductFolder
    {
        public ProductFolder(string id, string title, string icon)
        {
            ID = id;
            Title = title;
            IconUrl = icon;
        }

        public string ID { get; set; }

        public string Title { get; set; }

        public string IconUrl { get; set; }

        public string ObjType { get; set; }
    }
}
