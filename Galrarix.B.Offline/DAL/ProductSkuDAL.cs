/*
 * Maps SKU access to PKG_INFO_SKU and overrides Update so that it finds the row by both SkuID and
 * ProdID rather than by Id.
 */
using System.Data;
using System.Data.SQLite;
using Galrarix.Data.SQLite;
using Galrarix.Data;
using System.Collections.Generic;

namespace Galrarix.B.DAL
{
    /// <summary>
    /// 数据访问类:ProductSkuDAL
    /// </summary>
    public class ProductSkuDAL : OfflineBaseDAL
    {        
        public ProductSkuDAL() { }
        
        public override string TableName
        {
            get { return "PKG_INFO_SKU"; }
        }

        public override bool Update(DataRow dr)
        {
            Col[] c = new Col[dr.Table.Columns.Count];
            DataTable drc = dr.Table;
            int i = 0;
            string skuid = dr["SkuID"].ToString();
            string prodid = dr["ProdID"].ToString();
            List<SearchParameter> terms = new List<SearchParameter>();
            SearchParameter sp = new SearchParameter("SkuID", skuid, OperateChar.Equal);
            terms.Add(sp);
            // Unlike the SkuID condition, this one uses the two-argument SearchParameter
            // constructor, so its operator is whatever that constructor supplies. Both conditions
            // go to the base Update in one array, SkuID first, and every column is written.
            SearchParameter sp1 = new SearchParameter("ProdID", prodid);
            terms.Add(sp1);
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
