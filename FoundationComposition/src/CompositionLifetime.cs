/*
 * Defines the two lifetimes a registration can report: singleton or transient.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public enum CompositionLifetime
    {
        Singleton = 0,
        Transient = 1,
    }
}
