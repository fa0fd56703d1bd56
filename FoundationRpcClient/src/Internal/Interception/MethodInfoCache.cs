using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Rpc.Client.Internal.Interception
{
    /// <summary>
    /// The public instance methods of a type by name, including those an interface inherits; the
    /// first of several overloads wins.
    /// </summary>
    internal sealed class MethodInfoCache
    {
        private readonly Dictionary<string, MethodInfo> _methods;

        public MethodInfoCache(Type type)
        {
            Check.NotNull(type, nameof(type));

            _methods = new Dictionary<string, MethodInfo>(StringComparer.Ordinal);

            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).AsEnumerable();

            if (type.IsInterface)
            {
                methods = methods.Concat(type.GetInterfaces().SelectMany(inherited => inherited.GetMethods()));
            }

            foreach (var method in methods)
            {
                if (!_methods.ContainsKey(method.Name))
                {
                    _methods.Add(method.Name, method);
                }
            }
        }

        /// <summary>
        /// Null when the type has no method of that name.
        /// </summary>
        public MethodInfo? GetMethod(string name)
        {
            return _methods.TryGetValue(name, out var method) ? method : null;
        }
    }
}
