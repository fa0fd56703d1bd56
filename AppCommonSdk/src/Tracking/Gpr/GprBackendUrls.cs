/*
 * Supplies the tracking report endpoint by resolving a fixed relative path against the current
 * entry of a cycling list of backend domains. The list starts from the discoverer's default
 * configuration and gets new domains whenever the discovery observable publishes a configuration.
 * Cycle moves it on, and a change to the experiment-overrides flag calls Reset on it. Dispose
 * stops both subscriptions before disposing the list.
 */
using App.Common.Sdk.ServiceDiscovery.Gpr;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Tracking.Gpr.Abstraction;

using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;
using System.Threading.Tasks;

#nullable enable
namespace App.Common.Sdk.Tracking.Gpr
{
internal sealed class GprBackendUrls : IGprBackendUrls, IDisposable
{
    private readonly IServiceConfigurationDiscoverer<GprDomainsConfig> _configurationDiscoverer;
    private readonly CyclingValueProvider<Uri> _domainsProvider;
    private readonly DisposableBag _disposables;

    public GprBackendUrls(
        [NotNull] IValueProviderCatalog valueProviderCatalog,
        [NotNull] IServiceConfigurationDiscoverer<GprDomainsConfig> configurationDiscoverer)
    {
        _disposables = new(subscriptionsCapacity: 1);
        valueProviderCatalog.CheckNotNull(nameof(valueProviderCatalog));
        configurationDiscoverer.CheckNotNull(nameof(configurationDiscoverer));

        _configurationDiscoverer = configurationDiscoverer;
        _domainsProvider = new CyclingValueProvider<Uri>(_configurationDiscoverer.DefaultConfiguration.Domains);

        _disposables.Add(configurationDiscoverer
            .GetObservable()
            .Subscribe(e => { _domainsProvider.Assign(e.Domains); }));

        var isExperimentOverridesAvailable = valueProviderCatalog.Get<Bool>("IsExperimentOverridesAvailable");
        // If the flag cannot be observed, no subscription is kept and Reset is never triggered by
        // it.
        if (isExperimentOverridesAvailable.TryObserveValueChanged(OnIsExperimentOverridesAvailableChanged, out IDisposable subscription))
        {
            _disposables.Add(subscription);
        }
    }

    private Task<Uri> GetBackendUrlAsync()
    {
        return Task.FromResult(_domainsProvider.Value);
    }

    /// <inheritdoc />
    public async Task<Uri> GetReportUrlAsync()
    {
            var baseUri = await GetBackendUrlAsync().ConfigureAwait(false);
            const string relativeUri = "cws/v2";
            // Standard Uri resolution applies: a base path ending in /api/ gives /api/cws/v2,
            // while one ending in /api without a slash drops that segment and gives /cws/v2.
            return new(baseUri, relativeUri);
    }

    public void Cycle()
    {
        _domainsProvider.Cycle();
    }

    public void Dispose()
    {
        // Subscriptions are disposed first so no callback writes into the provider after it is
        // disposed.
        _disposables.Dispose();
        _domainsProvider.Dispose();
    }

    private void OnIsExperimentOverridesAvailableChanged(object? sender, ValueEventArgs<Bool> e)
    {
        _domainsProvider.Reset();
    }
}
}
