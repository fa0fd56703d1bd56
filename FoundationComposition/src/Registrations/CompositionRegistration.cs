/*
 * Plain pair of service type and lifetime, the summary each registration class yields from
 * AsCompositionRegistrations. The service type is checked for null, and neither value can change
 * after construction.
 */
using Foundation.Annotations;
using System;

namespace Foundation.Composition.Registrations
{
    public sealed class CompositionRegistration : ICompositionRegistration
    {
        private readonly Type serviceType;
        private readonly CompositionLifetime lifetime;

        /// <summary>
        /// Lifetime is an enum value and is stored without any check.
        /// </summary>
        public CompositionRegistration(Type serviceType, CompositionLifetime lifetime)
        {
            Check.NotNull(serviceType, nameof(serviceType));

            this.serviceType = serviceType;
            this.lifetime = lifetime;
        }

        public Type ServiceType
        {
            get { return serviceType; }
        }

        public CompositionLifetime Lifetime
        {
            get { return lifetime; }
        }
    }
}
