using System;

namespace Foundation.Composition
{
    /// <summary>Marks a class that may also be created with new, outside a container. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AllowDirectInstantiationAttribute : Attribute
    {
    }
}
