/*
 * Fills every public field of a type, picked by row number in this assembly's manifest module,
 * with a delegate to a method resolved from that module; the static constructor captures the
 * module before first use.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace DelegateProxies
{
    internal class DelegateProxyResolver
    {
        internal delegate void ObjectAction(Object o);

        internal static Module ManifestModule;

        internal static void InitializeProxyFields(int typemdt)
        {
            Type type = ManifestModule.ResolveType(0x02000000 + typemdt);
            foreach (FieldInfo fi in type.GetFields())
            {
                // The method token comes from the field's own token plus a fixed offset, so each
                // field's row must match its method.
                MethodInfo method = (MethodInfo)ManifestModule.ResolveMethod(fi.MetadataToken + 0x06000000);
                fi.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(type, method));
            }
        }

        static DelegateProxyResolver() { ManifestModule = typeof(DelegateProxyResolver).Assembly.ManifestModule; }
    }
}
