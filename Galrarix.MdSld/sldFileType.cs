using System;
using System.Runtime.CompilerServices;

namespace Galrarix
{
    public static class sldFileType
    {
        // Values of the TypeName column of a SKU parameter table, and the property-name marks that
        // OpenModel tests. The original texts are not in the tree; each constant holds its own name.
        public const string FeatureType = "FeatureType";
        public const string DimensionType = "DimensionType";
        public const string CustomPropertyName = "CustomPropertyName";
        public const string Cusat = "Cusat";
        public const string Cusat1 = "Cusat1";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetType(string filename)
        {
            int num = filename.LastIndexOf('.');
            // A name without a dot has no extension and counts as type 1.
            if (num < 0)
            {
                return 1;
            }
            // Substring keeps the dot, so "a.PRTDOT" becomes ".prtdot"; lowercasing makes the
            // match case-insensitive.
            string str = filename.Substring(num).ToLower();
            if (str.Contains(".prtdot"))
            {
                return 2;
            }
            return 1;
        }
    }
}
