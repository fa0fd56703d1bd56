/*
 * Creates instances of T from a composition node, choosing between the node's default resolution
 * and a resolution that applies a lifetime strategy together with explicit dependencies.
 */
using Foundation.Annotations;

namespace Foundation.Composition.Lifetimes
{
    public sealed class Factory<T> : IFactory<T>
        where T : class
    {
        private readonly ICompositionNode _compositionNode;

        public Factory([NotNull] ICompositionNode compositionNode)
        {
            Check.NotNull(compositionNode, nameof(compositionNode));

            _compositionNode = compositionNode;
        }

        public T Create([NotNull] ILifetimeStrategy<T> lifetimeStrategy, [NotNull] params ExplicitDependency[] dependencies)
        {
            Check.NotNull(dependencies, nameof(dependencies));

            // With no dependencies the lifetime strategy is ignored and never checked, so
            // Create(strategy) takes the default path.
            if (dependencies.Length == 0)
                return _compositionNode.GetInstance<T>();

            return _compositionNode.GetInstance<T>(lifetimeStrategy, dependencies);
        }
    }
}
