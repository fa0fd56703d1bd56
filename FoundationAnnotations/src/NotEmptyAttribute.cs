using System;

namespace Foundation.Annotations
{
    /// <summary>The value is never null nor empty.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class NotEmptyAttribute : Attribute
    {
    }
}
