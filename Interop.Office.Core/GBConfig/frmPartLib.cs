/*
 * Turns one data row into the settings for one attribute, such as its names, value, default, list
 * spec and include flags, so a property tree can be built from rows. setInfoByRow reads only the
 * columns the row's table actually has and can be called again on the same object; later rows
 * refine or overwrite what earlier ones set. Three static fields hold a link symbol shared by
 * every instance and are reset by rows for three specific attribute names. The properties parse
 * the '#'-separated list string and the three tri-state include fields on demand.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace GBConfig
{    
    partial class frmPartLib
    {
        //以MD数据行形成软件的属性树
        internal class DGVRowInfo
        {
            /// <summary>
            /// Static and shared by all instances: the last row processed whose AttName is "名称"
            /// replaces it, so the order rows are read in decides its value.
            /// </summary>
            internal static string LinkName;
            internal static string LinkStand;
            internal static string LinkStyle;
            internal bool ReWriteAtt;
            internal string InName;
            internal string InStand;
            internal string InStyle;
            /// <summary>
            /// Characters stripped from both ends of AttName to form the display name when the
            /// table has no "用户名称" column.
            /// </summary>
            internal char[] carr = { '#', '@', '$' };
            internal string AttName="",AttUserName="",AttValue="",DefValue="",SWAtt="";
            internal string GroupName="";
            internal string strZD="",strBG="",strJB="",strLB="";
            internal string BMCodeCol="";
            internal string TempData1="", TempData2="", TempData3="", TempData4="";
            internal bool InPPt=false;
            internal bool InPPtGeneral=false;
            internal bool bHidden=false;

            /// <summary>
            /// Both names start equal, so a later setInfoByRow call can still fill them from the
            /// row.
            /// </summary>
            internal DGVRowInfo(string AttName)
            {
                this.AttName = AttName;
                this.AttUserName = AttName;
            }
            /// <summary>
            /// A new object has AttName and AttUserName both "", so setInfoByRow takes the names
            /// from the row.
            /// </summary>
            internal DGVRowInfo(DataRow dr)
            {
                setInfoByRow(dr);
            }
            internal void setInfoByRow(DataRow dr)
            {
                if (dr == null) return;
                DataTable dtAtt = dr.Table;
                // Names are read from the row only while they are still equal; once a non-empty
                // "用户名称" has made them differ, later calls keep both names.
                if (this.AttName == this.AttUserName)
                {
                    if (dtAtt.Columns.Contains("属性"))
                        this.AttName = this.AttUserName = dr["属性"].ToString().Trim();
                    else if (dtAtt.Columns.Contains("colname"))//PPT表需要
                        this.AttName = this.AttUserName = dr["colname"].ToString().Trim();
                    if (dtAtt.Columns.Contains("用户名称"))
                    {
                        string strUN = dr["用户名称"].ToString().Trim();
                        if(strUN.Length>0)this.AttUserName=strUN;
                    }
                    else
                    {
                        // With no user-name column, a name such as "#Len@" gets the display name
                        // "Len".
                        this.AttUserName = AttName.TrimStart(carr).TrimEnd(carr);
                        this.AttUserName = AttName.TrimStart(carr).TrimEnd(carr);
                    }
                }

                if (dtAtt.Columns.Contains("数值"))
                {
                    this.AttValue = dr["数值"].ToString().Trim();
                    // A value beginning "sw-" in any case is moved to SWAtt and AttValue is
                    // cleared, so DefValue then stays "" if it was empty.
                    if (AttValue.ToLower().StartsWith("sw-"))
                    {
                        SWAtt = AttValue;
                        this.AttValue = "";
                    }
                    // DefValue is filled only once, from the first row that sets it; later calls
                    // leave it alone.
                    if (this.DefValue.Length == 0)
                        this.DefValue = this.AttValue;
                }//if(dtAtt.Columns.Contains("数值"))
                if (dtAtt.Columns.Contains("字段"))
                    this.strZD = dr["字段"].ToString().Trim();
                if (dtAtt.Columns.Contains("表格"))
                    this.strBG = dr["表格"].ToString().Trim();

                if (dtAtt.Columns.Contains("GroupName"))
                    this.GroupName = dr["GroupName"].ToString().Trim();

                if (dtAtt.Columns.Contains("级别"))
                    this.strJB = dr["级别"].ToString().Trim();
                if (dtAtt.Columns.Contains("列表"))
                    this.strLB = dr["列表"].ToString().Trim();

                // The three In* columns share one code: "S" becomes a single space, "N" becomes
                // "", and a blank cell becomes null. A missing column leaves the field unchanged.
                if (dr.Table.Columns.Contains("InName"))
                {
                    object v = dr["InName"];
                    if (v != null && v.ToString().Length > 0)
                    {
                        this.InName = v.ToString();
                        if (this.InName == "S")
                            this.InName = " ";
                        if (this.InName == "N")
                            this.InName = "";
                    }
                    else
                        this.InName = null;
                }
                if (dr.Table.Columns.Contains("InStand"))
                {
                    object v = dr["InStand"];
                    if (v != null && v.ToString().Length > 0)
                    {
                        this.InStand = v.ToString();
                        if (this.InStand == "S")
                            this.InStand = " ";
                        if (this.InStand == "N")
                            this.InStand = "";
                    }
                    else
                        this.InStand = null;
                }
               
                // ReWriteAtt changes only for a non-empty cell, so a blank cell keeps the earlier
                // value. Convert.ToBoolean throws on text other than a boolean form.
                if (dr.Table.Columns.Contains("ReWriteAtt"))
                {
                    object v = dr["ReWriteAtt"];
                    if (v != null && v.ToString().Length > 0)
                        this.ReWriteAtt = Convert.ToBoolean(v);
                }
                if (dr.Table.Columns.Contains("InStyle"))
                {
                    object v = dr["InStyle"];
                    if (v != null && v.ToString().Length > 0)
                    {
                        this.InStyle = v.ToString();
                        if (this.InStyle == "S")
                            this.InStyle = " ";
                        if (this.InStyle == "N")
                            this.InStyle = "";
                    }
                    else
                        this.InStyle = null;
                }
                // Only a row for one of these three names resets the matching static symbol to
                // null and then sets it from "LinkSymbol", using the same S/N code as the In*
                // fields.
                if (this.AttName == "名称")
                {
                    DGVRowInfo.LinkName = null;
                    if (dr.Table.Columns.Contains("LinkSymbol"))
                    {
                        object v = dr["LinkSymbol"];
                        if (v != null && v.ToString().Length > 0)
                        {
                            DGVRowInfo.LinkName = v.ToString();
                            if (DGVRowInfo.LinkName == "S")
                                DGVRowInfo.LinkName = " ";
                            if (DGVRowInfo.LinkName == "N")
                                DGVRowInfo.LinkName = "";
                        }
                    }
                }
                else if (this.AttName == "标准")
                {
                    DGVRowInfo.LinkStand = null;
                    if (dr.Table.Columns.Contains("LinkSymbol"))
                    {
                        object v = dr["LinkSymbol"];
                        if (v != null && v.ToString().Length > 0)
                        {
                            DGVRowInfo.LinkStand = v.ToString();
                            if (DGVRowInfo.LinkStand == "S")
                                DGVRowInfo.LinkStand = " ";
                            if (DGVRowInfo.LinkStand == "N")
                                DGVRowInfo.LinkStand = "";
                        }
                    }
                }
                else if (this.AttName == "规格")
                {
                    DGVRowInfo.LinkStyle = null;
                    if (dr.Table.Columns.Contains("LinkSymbol"))
                    {
                        object v = dr["LinkSymbol"];
                        if (v != null && v.ToString().Length > 0)
                        {
                            DGVRowInfo.LinkStyle = v.ToString();
                            if (DGVRowInfo.LinkStyle == "S")
                                DGVRowInfo.LinkStyle = " ";
                            if (DGVRowInfo.LinkStyle == "N")
                                DGVRowInfo.LinkStyle = "";
                        }
                    }
                }
                // The presence check uses "InPPt" but the read uses "InPPT"; DataRow lookup still
                // finds the column unless the table is case-sensitive.
                if (dtAtt.Columns.Contains("InPPt") && dr["InPPT"].ToString().Length > 0)
                {
                    this.InPPt = Convert.ToBoolean(dr["InPPt"]);
                    // InPPtGeneral can only be set to true here and is never reset. The (bool)
                    // cast requires the cell to hold a real boolean.
                    if (this.InPPt && dr.Table.Columns.Contains("InPPtGeneral"))
                    {
                        object v = dr["InPPtGeneral"];
                        if (v != null && v.ToString() != "")
                            if ((bool)dr["InPPtGeneral"]) this.InPPtGeneral = true;
                    }
                }
                if (dr.Table.Columns.Contains("BMCodeCol"))
                    this.BMCodeCol = dr["BMCodeCol"].ToString().Trim();
                // Any non-empty text in "Hidden", including "False", makes bHidden true.
                if (dr.Table.Columns.Contains("Hidden"))
                    this.bHidden = dr["Hidden"].ToString().Length > 0;


            }//setInfoByRow

            #region 输入要求
            /// <summary>
            /// For example, strLB "$A#B#2#x,y" gives ["$A","B","2","x,y"]. An empty strLB gives one
            /// empty element, so the index-based properties below return their defaults.
            /// </summary>
            internal string[] arrLB
            {
                get { return this.strLB.Split('#'); }
            }
            //对于属性的PPT数据，索引从0开始
            internal bool bLBisPPTData
            {
                // The marker is only the first character of the whole list string, which is the
                // first '#' segment.
                get { return this.strLB.StartsWith("$"); }
            }
            internal bool bLBisTreeNode
            {//↑表示列表来自于一个树节点（结构、属性树等）及其参照属性；
                get { return this.strLB.StartsWith("↑"); }
            }
            internal bool bLBisStyle
            {//以@表示纯规格综合、自动补全形成的材料表列表项
                get { return this.strLB.StartsWith("@"); }
            }
            //如果是属性的PPT数据，且需要更新图幅，先暂时不考虑级别的更新
            internal ArrayList arLBUpdatePPts
            {
                get
                {
                    // The fourth segment is split on commas. With "$A#B#2#x,y" this returns a list
                    // of "x" and "y". Fewer than four segments, or an empty fourth one, gives
                    // null.
                    if (this.arrLB.Length > 3 && this.arrLB[3].Length > 0)
                    {
                        ArrayList a = new ArrayList();
                        a.AddRange(this.arrLB[3].Split(',')); return a;
                    }
                    return null;
                }
            }
            internal string DefLBVal
            {//列表项的默认值
                get
                {
                    string[] arr = this.arrLB;
                    // The second segment is used. With "$A#B#2" this gives "B", and with no '#' it
                    // gives "".
                    if (arr.Length > 1)
                        return arr[1];
                    else return "";
                }
            }
            internal int DefLBIndex
            {
                get
                {//默认项索引（只从0开始），无需者为-1
                    int index = -1;
                    string[] arr = this.arrLB;
                    // The third segment is parsed as a 16-bit integer. "2" gives 2, while text
                    // that is not a number, or a value outside the Int16 range, is caught and
                    // leaves -1.
                    if (arr.Length > 2 && arr[2].Length>0)
                    {
                        try { index = Convert.ToInt16(arr[2]); }
                        catch{ }
                    }
                    return index;
                }
            }
            #endregion

            #region
            internal bool bInName
            {
                get
                {
                    // True for " " (from "S") but false for "" (from "N") and for null (blank or
                    // never read), so "N" and an empty cell both give false here. bInStand and
                    // bInStyle follow the same rule.
                    return this.InName != null && this.InName.Length > 0;
                }
            }
            internal bool bInStand
            {
                get
                {
                    return this.InStand != null && this.InStand.Length > 0;
                }
            }
            internal bool bInStyle
            {
                get
                {
                    return this.InStyle != null && this.InStyle.Length > 0;
                }
            }
            #endregion
        }//class DGVRowInfo
    }
}
