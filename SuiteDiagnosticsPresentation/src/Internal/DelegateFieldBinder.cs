/*
 * Fills each public field of a type with a delegate of that same type, bound to a method found
 * through the field's own token; the static constructor captures the module first, which every
 * resolve call needs.
 */
using System;
using System.Reflection;

namespace Suite.Diagnostics.Presentation.Internal
{
    internal class DelegateFieldBinder
    {
        internal delegate void ProxyDelegate(object o);

        internal static Module ManifestModule;
        internal static void BindDelegateFields(int typeToken)
        {
            // Adds the TypeDef table prefix to a row number, e.g. 5 becomes 0x02000005.
            Type type = ManifestModule.ResolveType(0x02000000 + typeToken);
            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo fieldInfo in fields)
            {
                // A field token such as 0x04000003 plus 0x06000000 gives 0x0A000003, a MemberRef
                // token with the same row number.
                MethodInfo method = (MethodInfo)ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x06000000);
                fieldInfo.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(type, method));
            }
        }
        static DelegateFieldBinder()
        {
            ManifestModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
        }
    }
}
