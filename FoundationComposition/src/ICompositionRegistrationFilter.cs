/*
 * A predicate over a single registration's service type and lifetime, returning a bool.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositionRegistrationFilter
    {
        bool Filter(ICompositionRegistration registration);
    }
}
