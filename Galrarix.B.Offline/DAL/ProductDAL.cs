/*
 * Maps product access to PKG_INFO and changes Update so that it finds the row by ProdID instead of
 * by an integer Id.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;
using System.Collections.Generic;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:ProductDAL
    /// </summary>
    public class ProductDAL : OfflineBaseDAL
    {
        public ProductDAL() { }
        public override string TableName
        {
            get { return "PKG_INFO"; }
        }
        public override bool Update(DataRow dr)
        {
            Col[] c = new Col[dr.Table.Columns.Count];
            DataTable drc = dr.Table;
            int i = 0;
            // ProdID is read as text and matched with Equal, so the row needs no Id column. Every
            // column, ProdID included, is written, and the method returns true when the base
            // reports more than zero rows.
            string prodid = dr["ProdID"].ToString();
            List<SearchParameter> terms = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("ProdID", prodid, OperateChar.Equal);
            terms.Add(sp);
            foreach (DataColumn dc in drc.Columns)
            {
                Col c1 = new Col(dc.ColumnName, dr[dc.ColumnName], false);
                c[i] = c1;
                i = i + 1;
            }
            return base.Update(c, terms.ToArray()) > 0;
        }
    }
}
