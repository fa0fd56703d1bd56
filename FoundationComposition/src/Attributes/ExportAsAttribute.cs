using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// Names the service a class is registered under, and its place among the services of that
    /// type. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ExportAsAttribute : Attribute
    {
        public ExportAsAttribute(Type serviceType, int order = 0)
        {
            ServiceType = Check.NotNull(serviceType, nameof(serviceType));
            Order = order;
        }

        public Type ServiceType { get; }

        public int Order { get; }
    }
}
