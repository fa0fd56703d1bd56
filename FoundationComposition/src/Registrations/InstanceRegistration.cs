/*
 * Registration that maps one or more service types to one existing object. It expands into one
 * composition registration per service type, each marked singleton, and Visit dispatches to the
 * visitor overload for InstanceRegistration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Composition.Registrations
{
    public sealed class InstanceRegistration : IRegistration
    {
        private readonly IReadOnlyList<Type> serviceTypes;
        private readonly object instance;
        private readonly bool canOverrideRegistration;

        public InstanceRegistration(Type[] serviceTypes, object instance, bool canOverrideRegistration)
        {
            Check.NotNull(serviceTypes, nameof(serviceTypes));
            Check.NotNull(instance, nameof(instance));

            // The caller's array is kept by reference, so later changes to it show through
            // ServiceTypes.
            this.serviceTypes = serviceTypes;
            this.instance = instance;
            this.canOverrideRegistration = canOverrideRegistration;
        }

        public IReadOnlyList<Type> ServiceTypes => serviceTypes;
        public object Instance => instance;
        public bool CanOverrideRegistration => canOverrideRegistration;

        void IRegistration.Visit(ICompositionRegistrationVisitor visitor)
        {
            Check.NotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }

        public IEnumerable<ICompositionRegistration> AsCompositionRegistrations()
        {
            // Reporting Singleton is what makes the lifetimes extensions skip instance
            // registrations when they copy registrations into a child container.
            return ServiceTypes.Select(type => new CompositionRegistration(type, CompositionLifetime.Singleton));
        }
    }
}
