#nullable enable
#pragma warning disable 8618

using System;

namespace Foundation.Annotations {
    /// <summary>Documents that null test predecessors are satisfied.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute { }
}
