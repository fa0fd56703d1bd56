using System;

namespace Foundation.Abstractions.Threading
{
    /// <summary>
    /// Marks a class whose instances are disposed by the container that created them. Nothing
    /// reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AutomaticDisposalAttribute : Attribute
    {
    }
}
