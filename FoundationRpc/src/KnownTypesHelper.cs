using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Rpc
{
    /// <summary>
    /// The types that may travel through the RPC channel in place of their declared base types
    /// (commands, queries, responses, callbacks, faults and the data they carry).
    /// </summary>
    /// <remarks>
    /// The serializer reads this list once per base type, on first use: register before the first
    /// message is sent.
    /// </remarks>
    public static class KnownTypesHelper
    {
        private static readonly object SyncRoot = new object();
        private static readonly HashSet<Type> KnownTypes = new HashSet<Type>();

        /// <summary>
        /// Registers every serializable type of the assembly: data contracts and
        /// <see cref="SerializableAttribute"/> types, except exceptions, delegates, generic type
        /// definitions and compiler-generated types.
        /// </summary>
        public static void RegisterAssembly(Assembly assembly)
        {
            Check.NotNull(assembly, nameof(assembly));

            var types = assembly.GetTypes().Where(IsTransportable).ToArray();

            lock (SyncRoot)
            {
                KnownTypes.UnionWith(types);
            }
        }

        public static void RegisterType(Type type)
        {
            Check.NotNull(type, nameof(type));

            lock (SyncRoot)
            {
                KnownTypes.Add(type);
            }
        }

        /// <summary>
        /// A snapshot of the registered types.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (SyncRoot)
            {
                return KnownTypes.ToArray();
            }
        }

        private static bool IsTransportable(Type type)
        {
            if (type.IsInterface || type.IsAbstract || type.ContainsGenericParameters
                || type.IsDefined(typeof(CompilerGeneratedAttribute), false)
                || typeof(Delegate).IsAssignableFrom(type) || typeof(Exception).IsAssignableFrom(type))
            {
                return false;
            }

            return type.IsDefined(typeof(DataContractAttribute), false)
                || type.IsDefined(typeof(CollectionDataContractAttribute), false)
                || type.IsSerializable;
        }
    }
}
