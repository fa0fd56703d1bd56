/*
 * Marks a property with a counter name, passed through Check.NotNull, plus an optional default
 * value.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Diagnostics;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class PerformanceCounterAttribute
    : Attribute
{
    public PerformanceCounterAttribute([NotNull] string name)
    {
        Name = Check.NotNull(name);
    }

    public string Name { get; }

    public string DefaultValue { get; set; }
}
