using System;

namespace Foundation.Common
{
    /// <summary>
    /// Marks a type whose members may be called from several threads at once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
    public sealed class ThreadSafeAttribute : Attribute
    {
    }
}
