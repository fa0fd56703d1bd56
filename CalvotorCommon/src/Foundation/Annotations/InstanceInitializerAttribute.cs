using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Annotates an object initializer method that basically initializes everything needed for a
    ///     fully initialized instance of the object's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }
}
