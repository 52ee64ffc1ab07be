using System;
using System.Runtime.CompilerServices;

namespace Galrarix
{
    public static class sldFileType
    {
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
