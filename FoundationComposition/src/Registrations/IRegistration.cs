/*
 * A registration accepts a visitor and can be flattened into a sequence of composition
 * registrations.
 */
using System.Collections.Generic;

using Foundation.Composition.Internal;

namespace Foundation.Composition.Registrations
{
    public interface IRegistration
    {
        void Visit(ICompositionRegistrationVisitor visitor);
        /// <summary>
        /// Yields the service type and lifetime views that filters inspect.
        /// </summary>
        IEnumerable<ICompositionRegistration> AsCompositionRegistrations();
    }
}
