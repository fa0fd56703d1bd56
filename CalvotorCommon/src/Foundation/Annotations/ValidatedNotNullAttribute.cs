using System;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Annotates a parameter that has already been checked to be non-null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
