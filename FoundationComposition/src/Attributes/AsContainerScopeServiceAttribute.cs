using System;

namespace Foundation.Composition
{
    /// <summary>Marks a class registered as an <see cref="IContainerScopeService"/>. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AsContainerScopeServiceAttribute : Attribute
    {
    }
}
