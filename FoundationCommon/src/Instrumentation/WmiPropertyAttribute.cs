using System;

namespace Foundation.Common.Instrumentation
{
    /// <summary>
    /// Marks a property that is read from the WMI property of the given name (the property's own
    /// name when not set).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public sealed class WmiPropertyAttribute : Attribute
    {
        public string? Name { get; set; }
    }
}
