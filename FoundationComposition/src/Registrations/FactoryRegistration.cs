/*
 * Holds a service registration whose instances come from a caller-supplied delegate that receives
 * an IServiceRegistry, along with a lifetime and an override flag. Visiting dispatches to the
 * visitor, and conversion yields one CompositionRegistration that carries the service type and
 * lifetime but not the delegate.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Composition.Registrations
{
    public sealed class FactoryRegistration : IRegistration
    {
        readonly Type serviceType;
        readonly Func<IServiceRegistry, object> instanceCreator;
        readonly CompositionLifetime lifetime;
        readonly bool canOverrideRegistration;

        /// <summary>
        /// Only the type and delegate are null-checked; the lifetime and override flag are stored
        /// as given.
        /// </summary>
        public FactoryRegistration(Type serviceType, Func<IServiceRegistry, object> instanceCreator, CompositionLifetime lifetime, bool canOverrideRegistration)
        {
            Check.NotNull(serviceType, nameof(serviceType));
            Check.NotNull(instanceCreator, nameof(instanceCreator));

            this.serviceType = serviceType;
            this.instanceCreator = instanceCreator;
            this.lifetime = lifetime;
            this.canOverrideRegistration = canOverrideRegistration;
        }

        public Type ServiceType => serviceType;

        public Func<IServiceRegistry, object> InstanceCreator => instanceCreator;

        public CompositionLifetime Lifetime => lifetime;

        public bool CanOverrideRegistration => canOverrideRegistration;

        /// <summary>
        /// Explicit implementation, so it is reachable only through IRegistration; passing this
        /// selects the visitor's overload for this class.
        /// </summary>
        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        /// <summary>
        /// This is an iterator, so the single item is built only when the sequence is enumerated,
        /// and a new one is built on each enumeration.
        /// </summary>
        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            yield return new CompositionRegistration(ServiceType, Lifetime);
        }
    }
}
