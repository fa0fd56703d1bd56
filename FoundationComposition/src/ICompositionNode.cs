/*
 * A node in a tree of containers resolves services, reports its path and its optional parent,
 * lists its registrations, and can start a builder for a named child.
 */
using System.Collections.Generic;

using Foundation.Composition.Internal;

using Foundation.Composition.Registrations;

namespace Foundation.Composition
{
    public interface ICompositionNode : IServiceRegistry
    {
        string Path { get; }

        /// <summary>
        /// Nullable, so a node may have no parent.
        /// </summary>
        ICompositionNode? Parent { get; }

        IEnumerable<IRegistration> Registrations { get; }

        ICompositionContainerBuilder CreateChild(string name, ICompositionRegistrationFilter parentRegistrationFilter);
    }
}
