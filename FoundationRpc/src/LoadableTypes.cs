using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Foundation.Rpc
{
    /// <summary>
    /// An assembly's types as far as they load, for the RPC layer's scans. Under Mono an assembly's
    /// WPF types, and those built on types Mono lacks, do not load: the scans skip them and keep
    /// the rest.
    /// </summary>
    internal static class LoadableTypes
    {
        public static IEnumerable<Type> Of(Assembly assembly, bool exportedOnly = false)
        {
            try
            {
                return exportedOnly ? assembly.GetExportedTypes() : assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }

        /// <summary>
        /// A type that does not load is assignable to nothing.
        /// </summary>
        public static bool IsAssignableTo(this Type type, Type target)
        {
            try
            {
                return target.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
