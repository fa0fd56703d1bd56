using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// Records that a class needs the service of the given type registered under the given key.
    /// Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class DependsOnKeyedServicesAttribute : Attribute
    {
        public DependsOnKeyedServicesAttribute(Type serviceType, object key)
        {
            ServiceType = Check.NotNull(serviceType, nameof(serviceType));
            Key = key;
        }

        public Type ServiceType { get; }

        public object Key { get; }
    }
}
