using System;

namespace Foundation.Sdk.Composition
{
    /// <summary>Marks a constructor parameter the container supplies. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class DependencyAttribute : Attribute
    {
    }
}
