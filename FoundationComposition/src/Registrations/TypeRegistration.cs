/*
 * Registration that maps one or more service types to an implementation type with a chosen
 * lifetime. It expands into one composition registration per service type, each carrying that
 * lifetime. GetInstance reads that lifetime to reject singletons, and the child-container builder
 * reads it to decide which registrations to copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Composition.Registrations
{
    public sealed class TypeRegistration : IRegistration
    {
        private readonly IReadOnlyList<Type> serviceTypes;
        private readonly Type implementationType;
        private readonly CompositionLifetime lifetime;
        private readonly bool canOverrideRegistration;

        public TypeRegistration(Type[] serviceTypes, Type implementationType, CompositionLifetime lifetime, bool canOverrideRegistration)
        {
            Check.NotNull(serviceTypes, nameof(serviceTypes));
            Check.NotNull(implementationType, nameof(implementationType));

            this.serviceTypes = serviceTypes;
            this.implementationType = implementationType;
            this.lifetime = lifetime;
            this.canOverrideRegistration = canOverrideRegistration;
        }

        public IReadOnlyList<Type> ServiceTypes => serviceTypes;
        public Type ImplementationType => implementationType;
        public CompositionLifetime Lifetime => lifetime;
        public bool CanOverrideRegistration => canOverrideRegistration;

        /// <summary>
        /// Explicit implementation, so Visit is reachable only through IRegistration, and passing
        /// this picks the visitor overload for TypeRegistration.
        /// </summary>
        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            // For example, service types [IA, IB] with Transient yield two transient entries, so
            // the whole registration passes the all-transient filter. The lazy Select creates new
            // entries on each enumeration.
            return ServiceTypes.Select(e => new CompositionRegistration(e, Lifetime));
        }
    }
}
