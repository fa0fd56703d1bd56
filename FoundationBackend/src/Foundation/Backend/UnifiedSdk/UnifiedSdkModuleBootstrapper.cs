using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Backend.UnifiedSdk.PartnerApiConfiguration;
using Foundation.Common;
using Foundation.Composition;
using NLog;
using UnifiedSDK.Core;
using UnifiedSDK.Tunnel;

namespace Foundation.Backend.UnifiedSdk
{
    /// <summary>
    /// Sets the partner SDK up with the partner API's domains (the first is the base address,
    /// the rest are reserves) and the client's carrier and device, and again whenever the domains
    /// change.
    /// </summary>
    internal sealed class UnifiedSdkModuleBootstrapper : IContainerScopeService
    {
        /// <summary>
        /// Logged as a warning and nothing else; an empty domain list never stops the client.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPartnerApiClientConfiguration configuration;
        private readonly ClientMetadata clientMetadata;

        public UnifiedSdkModuleBootstrapper([NotNull] IPartnerApiClientConfiguration configuration, [NotNull] ClientMetadata clientMetadata)
        {
            this.configuration = Check.NotNull(configuration, nameof(configuration));
            this.clientMetadata = Check.NotNull(clientMetadata, nameof(clientMetadata));
        }

        public void Initialize()
        {
            // Subscribed before the first setup, so a change raised while it runs still reaches
            // the SDK.
            configuration.DomainsChanged += OnDomainsChanged;
            InitializeSdk(configuration.Domains);
        }

        public void Dispose()
        {
            configuration.DomainsChanged -= OnDomainsChanged;
        }

        private void OnDomainsChanged(object sender, ValueEventArgs<IReadOnlyList<Uri>> e) => InitializeSdk(e.Value);

        private void InitializeSdk(IReadOnlyList<Uri> domains)
        {
            // An empty or missing list keeps the SDK's last setup rather than one with no base
            // address.
            if (domains == null || domains.Count == 0)
            {
                Logger.Warn("No partner API domain is configured; the SDK stays as it is.");
                return;
            }

            // Each call sets the SDK up anew from the whole list. For domains [a, b, c], a is the
            // base address and b, c the reserves, in that order. With no device hash the device id
            // is null.
            SdkProvider.Initialize(new SdkConfiguration
            {
                BackendAddress = domains[0],
                ReserveBackendAddresses = domains.Skip(1).ToArray(),
                CarrierId = clientMetadata.PartnerApiCarrierID,
                DeviceId = clientMetadata.DeviceHash?.Value
            });
        }
    }
}
