using System;
using System.Linq;
using System.Management;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Common.Instrumentation
{
    /// <summary>
    /// Builds T from WMI results: the class, namespace and properties come from the
    /// <see cref="WmiClassAttribute"/> and <see cref="WmiPropertyAttribute"/> on T, the instances
    /// from the factory registered for T.
    /// </summary>
    public static class WmiClassFactory<T>
    {
        private const string DefaultNamespace = @"root\cimv2";

        private static Func<ManagementBaseObject, T>? s_factory;

        static WmiClassFactory()
        {
            var wmiClass = typeof(T).GetCustomAttribute<WmiClassAttribute>();
            ClassName = wmiClass?.Name ?? typeof(T).Name;
            Namespace = wmiClass?.Namespace ?? DefaultNamespace;
            PropertyNames = typeof(T)
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<WmiPropertyAttribute>()))
                .Where(p => p.Attribute != null)
                .Select(p => p.Attribute!.Name ?? p.Property.Name)
                .ToArray();
        }

        public static string ClassName { get; }

        public static string Namespace { get; }

        public static string[] PropertyNames { get; }

        /// <summary>
        /// The last registration wins.
        /// </summary>
        public static void RegisterTypeFactory(Func<ManagementBaseObject, T> factory)
        {
            s_factory = Check.NotNull(factory, nameof(factory));
        }

        public static T Create(ManagementBaseObject raw)
        {
            Check.NotNull(raw, nameof(raw));

            var factory = s_factory ?? throw new InvalidOperationException($"No WMI factory is registered for {typeof(T)}.");
            return factory(raw);
        }

        /// <summary>
        /// The WQL query for T's class and properties, filtered by the condition when given.
        /// </summary>
        public static SelectQuery CreateQuery(string? condition) =>
            PropertyNames.Length == 0
                ? new SelectQuery(ClassName, condition)
                : new SelectQuery(ClassName, condition, PropertyNames);
    }
}
