/*
 * Data-free method marker whose uses are emitted only when DEBUG is defined.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    [Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }
}
