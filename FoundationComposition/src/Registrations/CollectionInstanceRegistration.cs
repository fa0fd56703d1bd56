/*
 * Describes one ready-made object to be appended to a collection under a service type, together
 * with a flag saying whether the same entry may be registered twice. Visit is an explicit
 * IRegistration member that hands this object to the visitor's overload for this exact class.
 * AsCompositionRegistrations summarises it as a single service type with Singleton lifetime.
 */
using Foundation.Annotations;
using System;
using System.Collections.Generic;

namespace Foundation.Composition.Registrations
{
    public sealed class CollectionInstanceRegistration : IRegistration
    {
        private readonly Type serviceType;
        private readonly Object instance;
        private readonly Boolean canDuplicateRegistration;

        public CollectionInstanceRegistration(Type serviceType, Object instance, Boolean canDuplicateRegistration)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(instance, nameof(instance));

            this.serviceType = serviceType;
            this.instance = instance;
            this.canDuplicateRegistration = canDuplicateRegistration;
        }

        public Type ServiceType
        {
            get { return serviceType; }
        }

        public Object Instance
        {
            get { return instance; }
        }

        public Boolean CanDuplicateRegistration
        {
            get { return canDuplicateRegistration; }
        }

        /// <summary>
        /// Reachable only through an IRegistration reference; calling visitor.Visit(this) here
        /// selects the overload for this class at compile time.
        /// </summary>
        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            // Always Singleton, since only the one stored instance exists to be served.
            yield return new CompositionRegistration(ServiceType, CompositionLifetime.Singleton);
        }
    }
}
