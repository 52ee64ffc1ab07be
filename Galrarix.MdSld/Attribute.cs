/*
 * Holds one named attribute with two string values, both null until a caller assigns them; the
 * name is stored twice, so renaming through mName leaves the private copy as it was.
 */
using Sd = SolidWorks.Interop.sldworks;

namespace Galrarix
{
    public class Attribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Attribute(string Name)
        {
            // Both values start null; mName is the name given.
            mValue = null;
            solValue = null;
            // name keeps the constructor's argument, so setting mName from "A" to "B" later still
            // leaves name as "A".
            name = Name;
            mName = Name;
        }

        /// <summary>
        /// Display name: the constructor's name, settable separately.
        /// </summary>
        public string mName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => mNameValue; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => mNameValue = value; }
        private string name;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string mNameValue;
        /// <summary>
        /// Public fields with no checks, so readers must handle null when nothing was assigned.
        /// </summary>
        public string mValue;
        public string solValue;
    }
}
