using System;

namespace Foundation.Annotations
{
    /// <summary>
    /// Marks a parameter whose value is checked when the call begins, before anything is done.
    /// Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class EarlyAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a parameter or return value that is only taken up later, after the call has done its
    /// other work. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Method)]
    public sealed class LateAttribute : Attribute
    {
    }
}
