/*
 * Holds the current partner API domain list. Initialize seeds it from locally loaded endpoints,
 * then replaces it with values from a service configuration discoverer, once right after
 * Initialize and again on a timer that first fires after one minute and then every five. Each
 * update is applied under a lock and skipped when it is equal to the current value. Any other
 * update is announced through DomainsChanged with a newly shuffled domain list. BaseDomain uses
 * the SDK backend address once the SDK is initialized and otherwise takes the first shuffled
 * domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.ServiceDiscovery.Configuration.Partner;
using NLog;
using UnifiedSDK.Tunnel;

namespace Foundation.Backend.UnifiedSdk.PartnerApiConfiguration;

internal sealed class PartnerApiClientConfiguration : IPartnerApiClientConfiguration, IDisposable, IInitializable
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly IServiceConfigurationDiscoverer<PartnerApi> _configurationDiscoverer;
    private readonly ILocalConfigurationLoader _localConfigurationLoader;
    private readonly object _sync = new();
    private readonly Timer _timer;
    
    private PartnerApi? _partnerApi;
    
    public PartnerApiClientConfiguration(
        IServiceConfigurationDiscoverer<PartnerApi> configurationDiscoverer,
        ILocalConfigurationLoader localConfigurationLoader)
    {
        Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
        Check.NotNull(localConfigurationLoader, nameof(localConfigurationLoader));

        _configurationDiscoverer = configurationDiscoverer;
        _localConfigurationLoader = localConfigurationLoader;
        
        // The timer starts in the constructor, so its ticks do not wait for Initialize; Dispose
        // stops it.
        _timer = new Timer(LoadConfiguration, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5));
    }

    public event EventHandler<ValueEventArgs<IReadOnlyList<Uri>>>? DomainsChanged;
    
    public Uri BaseDomain
    {
        get
        {
            if (SdkProvider.IsInitialized)
            {
                return SdkProvider.BackendProvider.BackendAddress;
            }

            // Domains is reshuffled on every read, so this can return a different domain on each
            // call; when no configuration is set the list is empty and indexing it throws.
            return Domains[0];
        }
    }

    public IReadOnlyList<Uri> Domains
    {
        get => _partnerApi?.Domains.Shuffle().ToReadOnlyList() ?? new List<Uri>();
    }

    private static string GetConnectionString(PartnerApi configuration)
    {
        return string.Join(";", configuration.Domains);
    }

    public void Dispose()
    {
        _timer.Dispose();
    }

    public void Initialize()
    {
        _partnerApi = new PartnerApi(_localConfigurationLoader.LoadEndpoints());
        // The task is discarded, so a failure here is logged but not observed by any caller.
        _ = Task.Run(LoadConfigurationAsync);
    }

    private async Task LoadConfigurationAsync()
    {
        try
        {
            Logger.Debug("Update PartnerApi configuration.");
            // Waits for the next value the discoverer's observable emits and applies it.
            var next = await _configurationDiscoverer.GetObservable().GetNextAsync().ConfigureAwait(false);
            UpdateConfiguration(next);
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Error on updating PartnerApi.");
            throw;
        }
    }
    
    private async void LoadConfiguration(object? state)
    {
        Logger.Debug("PartnerApi configuration timer elapsed.");
        // LoadConfigurationAsync logs and rethrows its error; it is caught here so that it does not
        // escape this async void method to the thread pool.
        try
        {
            await LoadConfigurationAsync();
        }
        catch (Exception)
        {
            // Already logged by LoadConfigurationAsync; the next timer tick retries.
        }
    }

    private void UpdateConfiguration(PartnerApi configuration)
    {
        lock (_sync)
        {
            // A configuration equal to the current one is ignored, so DomainsChanged fires only
            // when the value changes.
            if (configuration == _partnerApi)
            {
                return;
            }

            Logger.Debug("Update PartnerApi new is: " + GetConnectionString(configuration));
            _partnerApi = configuration;
            // The event is raised inside the lock, so its handlers run while _sync is held.
            DomainsChanged?.Invoke(this, new ValueEventArgs<IReadOnlyList<Uri>>(Domains));
        }
    }
}
