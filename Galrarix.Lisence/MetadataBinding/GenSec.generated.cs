namespace MetadataBinding
{
    using System;
    using System.Reflection;

    class DelegateBinder
    {
        internal delegate void ObjectAction(object target);
        internal static Module SourceModule;

        static DelegateBinder()
        {
            SourceModule = typeof(DelegateBinder).Assembly.ManifestModule;
        }

        internal static void BindDelegates(int typemdt)
        {
            // typemdt is a row offset added to the TypeDef token base.
            Type ttype = SourceModule.ResolveType((0x02000000 + typemdt));
            foreach (FieldInfo fi in ttype.GetFields())
            {
                // A null target means every public field must be static.
                fi.SetValue(null, Delegate.CreateDelegate(ttype, (MethodInfo)SourceModule.ResolveMethod(fi.MetadataToken + 0x06000000)));
            }
        }
    }
}
