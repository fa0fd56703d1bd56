using System;

namespace Foundation.Annotations
{
    /// <summary>The members of the type are kept in the order written (code cleanup leaves them alone).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum)]
    public sealed class NoReorderAttribute : Attribute
    {
    }
}
