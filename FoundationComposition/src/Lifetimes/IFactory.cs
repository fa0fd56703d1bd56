/*
 * Creates a T under a given lifetime strategy, with explicit dependencies supplied as a params
 * array; T is covariant.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition.Lifetimes
{
    public interface IFactory<out T> where T: class
    {
        T Create(ILifetimeStrategy<T> lifetimeStrategy, params ExplicitDependency[] dependencies);
    }
}
