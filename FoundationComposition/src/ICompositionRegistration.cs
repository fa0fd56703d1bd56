/*
 * Exposes a registration's service type and lifetime, the view that filters inspect.
 */
using System;

using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositionRegistration
    {
        Type ServiceType { get; }

        CompositionLifetime Lifetime { get; }
    }
}
