using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Tracking.Gpr;
using Foundation.Tracking.Gpr.Abstraction;
using App.Common.Sdk.ServiceDiscovery.Gpr;
using Foundation.Annotations;

namespace App.Common.Sdk.Tracking.Gpr
{
    /// <summary>
    /// A component for registration of all the GprTracking services.
    /// </summary>
    public sealed class GprTrackingComponent : GprTrackingComponentBase
    {
        #region ICompositionComponent members
        /// <summary>
        /// Registers all GRP tracking services.
        /// </summary>
        /// <param name="registrar">The type manager to register tracking services to. The service cannot be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="registrar"/> is <c>null</c>.</exception>
        public override void Register(ICompositionRegistrar registrar)
        {
            // The null check must come before the base registration, which would otherwise receive
            // a null registrar.
            Check.NotNull(registrar, nameof(registrar));
            base.Register(registrar);

            registrar.RegisterSingleton<IGprBackendUrls, GprBackendUrls>();
            registrar.RegisterSingleton<IGprEventRecordStorage, GprEventRecordStorage>();
            // The decorator is registered after the plain storage so that resolving the interface
            // yields the save optimizer wrapping it, and only the last save request reaches the
            // disk.
            registrar.RegisterSingletonDecorator<IGprEventRecordStorage, GprEventRecordStorageSaveOptimizer>();
            // Gives the backend a discoverable domain list, with a built-in default used when
            // nothing is discovered.
            registrar.RegisterSingleton<IServiceConfigurationDiscoverer<GprDomainsConfig>, GprDomainsConfigDiscoverer>();
        }
        #endregion
    }
}
