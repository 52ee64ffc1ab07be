/*
 * Defines a serializable company leaf that carries contact and location details, plus a comparer
 * for removing duplicate leaves. The comparer matches items only by the ID declared on BaseLeaf.
 * For display, the company leaf shows its Name.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B
{
    /// <summary>
    /// 过滤重复的企业推广服务
    /// </summary>
    public class CompanyObjDistinct : IEqualityComparer<BaseLeaf>
    {
        #region IEqualityComparer<CompanyObj> 成员

        public bool Equals(BaseLeaf x, BaseLeaf y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(BaseLeaf obj)
        {
            // A constant hash puts every item in one bucket, so Distinct or a HashSet settles
            // duplicates by calling Equals against each kept item.
            return 0;
        }

        #endregion
    }

    [Serializable]
    public class CompanyObj : BaseLeaf
    {
        public string MelvariaNumber { get; set; }

        public int JoinLevel { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The `new` modifier hides BaseLeaf's Level, so code that holds this object through a
        /// BaseLeaf reference reads the base member instead.
        /// </summary>
        public new EnumClass Level { get; set; }

        public string Phone { get; set; }

        public string Tel { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string District { get; set; }

        public string MainUser { get; set; }

        public string Address { get; set; }

        public string Fax { get; set; }

        public string EMail { get; set; }

        public string PostCode { get; set; }

        public string Url { get; set; }

        public string Domain { get; set; }

        public override string ViewName
        {
            get { return Name; }
        }
    }
}
