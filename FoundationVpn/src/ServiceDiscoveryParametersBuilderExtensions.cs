using System;
using Foundation.Annotations;
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace Foundation.Vpn
{
    public static class ServiceDiscoveryParametersBuilderExtensions
    {
        /// <summary>
        /// Name of the service discovery parameter that carries the virtual location.
        /// </summary>
        public const string VirtualLocationParameter = "virtual_location";

        /// <summary>
        /// Asks for the sections of the virtual location; the fastest location (empty code) adds nothing.
        /// </summary>
        public static IServiceDiscoveryParametersBuilder WithVirtualLocation([NotNull] this IServiceDiscoveryParametersBuilder builder, [NotNull] VpnLocation virtualLocation)
        {
            Check.NotNull(builder, nameof(builder));
            Check.NotNull(virtualLocation, nameof(virtualLocation));

            if (!string.IsNullOrEmpty(virtualLocation.Code))
            {
                builder.SetParameter(VirtualLocationParameter, virtualLocation.Code);
            }

            return builder;
        }

        /// <summary>
        /// The configuration of the virtual location.
        /// </summary>
        public static IObservable<TEntity> GetObservable<TEntity>([NotNull] this IServiceConfigurationDiscoverer<TEntity> discoverer, [NotNull] VpnLocation virtualLocation)
        {
            Check.NotNull(discoverer, nameof(discoverer));
            Check.NotNull(virtualLocation, nameof(virtualLocation));

            return discoverer.GetObservable(builder => builder.WithVirtualLocation(virtualLocation));
        }
    }
}
