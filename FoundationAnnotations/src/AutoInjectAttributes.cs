using System;

namespace Foundation.Annotations
{
    /// <summary>The scope an auto-injected class is created in.</summary>
    public enum RuntimeScope
    {
        /// <summary>The application's container.</summary>
        Application,

        /// <summary>The container of the lifecycle scope that resolves it.</summary>
        LifecycleScope,
    }

    /// <summary>Where an application component stands among the others.</summary>
    public static class Affinity
    {
        public enum Priority
        {
            Normal,
            Low,
        }
    }

    /// <summary>
    /// Marks a class that is registered, under its own type or the given service type, by the
    /// component of its assembly. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class AutoInjectAttribute : Attribute
    {
        public AutoInjectAttribute()
        {
        }

        public AutoInjectAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public AutoInjectAttribute(RuntimeScope scope)
        {
            Scope = scope;
        }

        public Type? ServiceType { get; }

        public RuntimeScope Scope { get; }
    }

    /// <summary>Like <see cref="AutoInjectAttribute"/>, with one instance per container. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ContainerScopeAutoInjectAttribute : Attribute
    {
    }

    /// <summary>Marks a class that belongs to the application's container. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ApplicationComponentAttribute : Attribute
    {
        public ApplicationComponentAttribute(Affinity.Priority priority = Affinity.Priority.Normal)
        {
            Priority = priority;
        }

        public Affinity.Priority Priority { get; }
    }
}
