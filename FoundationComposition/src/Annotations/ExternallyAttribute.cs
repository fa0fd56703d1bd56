/*
 * Declares a marker attribute, carrying no data, that applies only to properties.
 */
using System;

namespace Foundation.Composition.Annotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExternallyAttribute
        : Attribute { }
}
