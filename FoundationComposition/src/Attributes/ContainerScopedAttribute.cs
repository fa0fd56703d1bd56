using System;

namespace Foundation.Composition
{
    /// <summary>The kind of container a container-scoped class lives in.</summary>
    public enum ContainerType
    {
        /// <summary>Whichever container registers the class.</summary>
        Any,

        /// <summary>The service's container.</summary>
        Service,
    }

    /// <summary>
    /// Marks a class that lives as long as its container (one instance per container). Nothing
    /// reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ContainerScopedAttribute : Attribute
    {
        public ContainerScopedAttribute(ContainerType containerType = ContainerType.Any)
        {
            ContainerType = containerType;
        }

        public ContainerType ContainerType { get; }
    }
}
