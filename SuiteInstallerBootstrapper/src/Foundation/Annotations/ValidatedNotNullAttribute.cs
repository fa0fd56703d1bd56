using System;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Annotations
{
    /// <summary>
    /// Parameter marker with no members and no behavior of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
