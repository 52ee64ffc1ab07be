using Sd = SolidWorks.Interop.sldworks;

namespace Galrarix
{
    public class Attribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Attribute(string Name)
        {
            // Both values start null; mName does too, because the constructor keeps Name only in
            // the private field.
            mValue = null;
            solValue = null;
            name = Name;
        }

        /// <summary>
        /// Display name, settable separately and never derived from the constructor's name.
        /// </summary>
        public string mName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => mNameValue; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => mNameValue = value; }
        private string name;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string mNameValue;
        public string mValue;
        public string solValue;
    }
}
