/*
 * Describes a decorator to be applied to a service type, keeping the decorator type, a lifetime
 * and a flag for whether the same decorator may be registered more than once. The service type and
 * decorator type are checked for null. Visit double-dispatches to the visitor's overload for this
 * class. AsCompositionRegistrations reports one entry made of the service type and lifetime.
 */
using Foundation.Annotations;
using System;
using System.Collections.Generic;

namespace Foundation.Composition.Registrations
{
    public sealed class DecoratorRegistration : IRegistration
    {
        private readonly Type serviceType;
        /// <summary>
        /// The type that wraps the service.
        /// </summary>
        private readonly Type decoratorType;
        private readonly CompositionLifetime lifetime;
        /// <summary>
        /// Unlike type and factory registrations, decorators use a duplication flag instead of an
        /// override flag.
        /// </summary>
        private readonly Boolean canDuplicateRegistration;

        public DecoratorRegistration(Type serviceType, Type decoratorType, CompositionLifetime lifetime, Boolean canDuplicateRegistration)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(decoratorType, nameof(decoratorType));

            this.serviceType = serviceType;
            this.decoratorType = decoratorType;
            this.lifetime = lifetime;
            this.canDuplicateRegistration = canDuplicateRegistration;
        }

        public Type ServiceType
        {
            get { return serviceType; }
        }

        public Type DecoratorType
        {
            get { return decoratorType; }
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
        /// Only callable through IRegistration, as CompositionRegistrar.Register does.
        /// </summary>
        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        /// <summary>
        /// The decorator type is not part of the summary, so a decorated service reports its
        /// service type and lifetime.
        /// </summary>
        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            yield return new CompositionRegistration(ServiceType, Lifetime);
        }
    }
}
