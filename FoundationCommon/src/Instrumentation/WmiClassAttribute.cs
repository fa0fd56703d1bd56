using System;

namespace Foundation.Common.Instrumentation
{
    /// <summary>
    /// Names the WMI class that a type is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class WmiClassAttribute : Attribute
    {
        /// <summary>
        /// The WMI class name, for example Win32_Product.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The WMI namespace path; root\cimv2 when not set.
        /// </summary>
        public string? Namespace { get; set; }
    }
}
