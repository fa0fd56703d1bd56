#nullable enable
#pragma warning disable 8618

using System;
using System.Diagnostics;

namespace Foundation.Annotations {
    /// <summary>Tags the method to include instance initializer references in the code.</summary>
    [Conditional("DEBUG"), AttributeUsage(AttributeTargets.Method)]
    internal sealed class InstanceInitializerAttribute : Attribute { }
}
