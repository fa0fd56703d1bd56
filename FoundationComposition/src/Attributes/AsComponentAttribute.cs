using System;

namespace Foundation.Composition
{
    /// <summary>Marks a class that its module registers as a component. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AsComponentAttribute : Attribute
    {
    }
}
