using System;
using Foundation.Annotations;

namespace Foundation.Composition.DependencyInjection
{
    /// <summary>
    /// Names the service collection a class is composed into. Nothing reads it at run time; the
    /// class's component appends it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ComposeAttribute : Attribute
    {
        public ComposeAttribute(Type serviceType)
        {
            ServiceType = Check.NotNull(serviceType, nameof(serviceType));
        }

        public Type ServiceType { get; }
    }

    /// <summary>The place of a composed class among the others of its collection. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PriorityAttribute : Attribute
    {
        public PriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }

    /// <summary>The priorities of <see cref="PriorityAttribute"/> by assembly.</summary>
    public static class AssemblyPriorities
    {
        public const int Diagnostics = 100;
    }
}
