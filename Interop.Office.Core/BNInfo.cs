/*
 * Holds per-button data for a part: its display name, configuration, attributes and a length
 * value. The static SavePath is shared by all instances and prefixes every FullName. Its method
 * selects the grid row whose size best fits a hole diameter.
 */
using System;
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using System.Windows.Forms;
using SolidWorks.Interop.swconst;
using System.Resources;

namespace Interop.Office.Core
{
    internal class BNInfo
    {
        internal string tnFullPath = "";
        internal string ConfigName = "";
        internal Button btn;
        internal string jiedianlei = "";
        internal string AtttibuetStr = "";
        internal static double dbRadius;

        internal static string SavePath;
        internal BNInfo(Button button)
        {
            btn = button;
        }
        public string OnlyName;
        internal bool bAutoLength;
        internal string FullName 
        {
            get 
            {
                // For example, SavePath "D:\\p\\" and OnlyName "A1" give "D:\\p\\A1.SLDPRT";
                // SavePath needs its own trailing separator.
                return SavePath + OnlyName + ".SLDPRT";
            }
        }
        internal string dgvLength;
        internal double dbThinkness
        {
            get
            {
                // dgvLength is divided by 1000, so "12" gives 0.012; unparsable text returns 0.
                try
                {
                    return Convert.ToDouble(dgvLength) / 1000;
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Picks the largest style size not above diameterHole. E.g. hole 10 with rows "M8",
        /// "M10×1.25" and "M12": M12 is skipped, M10 gives gap 0 and is chosen. Any exception ends
        /// the scan with the best match so far; with no match, row 0 is selected.
        /// </summary>
        internal void ListBoxSelectedIndex(DataGridView dgv, double diameterHole)
        {
            double minDiameterAbs = 1000;
            int minIndex = 0;
            try
            {
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    string rstr = ReturnTrueName(dgv.Rows[i].Cells["style"].Value.ToString());
                    bool spe = false; ;
                    // Sizes without a leading "M" are flagged when jiedianlei contains any of the
                    // three listed words, and flagged rows may not equal the hole exactly.
                    if (!rstr.StartsWith("M"))
                    {
                        if (jiedianlei.IndexOf("螺栓") != -1
                                || jiedianlei.IndexOf("螺钉") != -1
                                || jiedianlei.IndexOf("垫圈") != -1)
                        {
                            spe = true;
                        }
                    }
                    rstr = rstr.Replace("M", "").Replace("m", "");
                    if (rstr.Length == 0)
                        continue;
                    double dg = Convert.ToDouble(rstr);
                    if (dg > diameterHole)
                        continue;
                    if (dg == diameterHole && spe)
                        continue;
                    if (diameterHole - dg < minDiameterAbs)
                    {
                        minDiameterAbs = diameterHole - dg;
                        minIndex = i;
                    }
                }
            }
            catch { }
            dgv.ClearSelection();
            dgv.Rows[minIndex].Cells[0].Selected = true;
        }
        /// <summary>
        /// Removes ASCII and full-width parentheses and cuts at the first '×', so "(M10×1.25)"
        /// becomes "M10".
        /// </summary>
        private string ReturnTrueName(string str)
        {
            if (str.Length == 0)
            {
                return str;
            }
            str = str.Replace("(", "").Replace(")", "").Replace("（", "").Replace("）", "");
            if (str.IndexOf('×') != -1)
            {
                str = str.Remove(str.IndexOf('×'));
            }
            return str;
        }
    }
}
