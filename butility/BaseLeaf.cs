using System;

namespace Galrarix
{
    /// <summary>
    /// The base of every tree and list leaf (a user, a company, a product, a plug-in...).
    /// </summary>
    [Serializable]
    public abstract class BaseLeaf
    {
        public virtual int ID { get; set; }

        public virtual int GroupID { get; set; }

        /// <summary>
        /// What kind of leaf this is (0 a person, 1 a company, ...).
        /// </summary>
        public byte LeafType { get; set; }

        public virtual string ViewName { get { return ""; } }

        public virtual string SubViewName { get { return ""; } }

        public virtual string IconPath { get { return ""; } }

        public virtual string LinkTime { get { return ""; } }
    }

    /// <summary>
    /// A tree group node.
    /// </summary>
    [Serializable]
    public class BaseGroup
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int ParentID { get; set; }
    }
}
