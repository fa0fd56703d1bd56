/*
 * Describes a collection entry built from an implementation type rather than a ready-made object,
 * keeping the service type, the implementation type, a lifetime and a flag for whether duplicates
 * are allowed. Both types are checked for null, while the lifetime is stored as given. Visit
 * double-dispatches to the visitor's overload for this class. AsCompositionRegistrations yields
 * one summary made of the service type and the stored lifetime.
 */
using Foundation.Annotations;
using System;
using System.Collections.Generic;

namespace Foundation.Composition.Registrations
{
    public sealed class CollectionTypeRegistration : IRegistration
    {
        private readonly Type serviceType;
        private readonly Type implementationType;
        /// <summary>
        /// Taken from the caller, so a registrar can create singleton or transient collection
        /// entries with the same class.
        /// </summary>
        private readonly CompositionLifetime lifetime;
        private readonly Boolean canDuplicateRegistration;

        public CollectionTypeRegistration(Type serviceType, Type implementationType, CompositionLifetime lifetime, Boolean canDuplicateRegistration)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(implementationType, nameof(implementationType));

            this.serviceType = serviceType;
            this.implementationType = implementationType;
            this.lifetime = lifetime;
            this.canDuplicateRegistration = canDuplicateRegistration;
        }

        public Type ServiceType
        {
            get { return serviceType; }
        }

        public Type ImplementationType
        {
            get { return implementationType; }
        }

        public CompositionLifetime Lifetime
        {
            get { return lifetime; }
        }

        public Boolean CanDuplicateRegistration
        {
            get { return canDuplicateRegistration; }
        }

        /// <summary>
        /// Explicit implementation, so the double dispatch happens only when the object is seen as
        /// an IRegistration.
        /// </summary>
        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            // The implementation type is left out of the summary; only the service type and
            // lifetime are reported.
            yield return new CompositionRegistration(ServiceType, Lifetime);
        }
    }
}
