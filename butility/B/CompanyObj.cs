/*
 * Holds one company's list and detail fields and maps them onto the BaseLeaf display members: a
 * title, a subtitle, an icon path and a formatted date. Level records how much of the detail set
 * has been filled, which the Company class compares before deciding to refetch.
 */
#region Using Directives

using System;
using Galrarix;

#endregion

namespace Galrarix.B
{
    [Serializable]
    public class CompanyObj:BaseLeaf
    {
        public int CurrentSubViewType { get; set; }
        public bool IsIntilizeDefaultLogo { get; set; }

        /// <summary>
        /// Passing true makes IconPath return the bundled default image instead of asking
        /// ImageUtility for the company logo.
        /// </summary>
        public CompanyObj(bool isdefault = false)
        {
            this.IsIntilizeDefaultLogo = isdefault;
        }

        public string Name { get; set; }

        public string MelvariaNumber { get; set; }

        public DataLevel Level { get; set; }

        public int JoinLevel { get; set; }

        public string Phone { get; set; }

        public string Tel { get; set; }

        public string Fax { get; set; }

        public string EMail { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string District { get; set; }

        public string Address { get; set; }

        public string MainUser { get; set; }

        public string PostCode { get; set; }

        public string Domain { get; set; }

        public DateTime? LastViewTime { get; set; }

        public int CreateUser { get; set; }

        public string MainProduct { get; set; }

        public string AppArea { get; set; }

        public int ResType { get; set; }

        public int CollectID { get; set; }

        public override string ViewName
        {
            get
            {
                return Name;
            }
        }

        public override string SubViewName
        {
            get
            {
                // Type 0 joins the region parts with spaces, so Province "P", City "C", District
                // "D" gives "P C D", and a null part becomes empty while its spaces stay. Any
                // other type picks the enterprise or personal resource text from ResType.
                if (CurrentSubViewType == 0)
                {
                    return Province + " " + City + " " + District;
                }
                else if (ResType == 1)
                {
                    return "企业资源";
                }
                else
                {
                    return "个人资源";
                }
            }
        }

        public override string IconPath
        {
            get
            {
                if (IsIntilizeDefaultLogo)
                {
                    return "pack://application:,,,/butility;component/images/compDefaultLogo.jpg";
                }

                return ImageUtility.GetCompLogoPath(ID, false);
            }
        }

        /// <summary>
        /// 获取关联时间
        /// </summary>
        public override string LinkTime
        {
            get
            {
                // Null gives an empty string; otherwise only year, month and day are formatted.
                if (!LastViewTime.HasValue)
                    return "";

                return this.LastViewTime.Value.ToDateTimeString("yyyy-MM-dd", true);
            }
        }
    }
}
