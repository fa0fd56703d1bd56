/*
 * Marker for properties: AttributesToString includes only properties that carry it, and the
 * attribute holds no data.
 */
using System;
using JetBrains.Annotations;

namespace Backend.UserApi.Attributes
{
    [UsedImplicitly]
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class StringifyIncludedAttribute : Attribute
    {
        internal StringifyIncludedAttribute()
        {
        }
    }
}
