using System;

namespace Foundation.Composition
{
    /// <summary>Marks a class registered as a singleton of its own type. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SingletonExportAttribute : Attribute
    {
    }
}
