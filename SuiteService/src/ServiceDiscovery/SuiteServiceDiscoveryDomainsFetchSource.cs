/*
 * Publishes the service domain URIs for the current SUITE environment through DomainsObservable.
 * Nothing is published until Initialize runs. Initialize subscribes to the service-discovery
 * config section, turning each section value into URIs and pushing them, and it hooks environment
 * changes, which fetch a section value on a background task and republish. Dispose unhooks the
 * event, completes the observable and then releases the section subscription held in the bag.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json.Linq;
using Suite.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Suite.Service.ServiceDiscovery;

/// <summary>
/// Provides support for discovering SUITE service domains from the service discovery manager.
/// </summary>
internal sealed class SuiteServiceDiscoveryDomainsFetchSource : IServiceDiscoveryDomainsFetchSource, Foundation.Composition.IInitializable, IDisposable
{
    #region Fields

    private readonly IConfigurationDiscoverer _configurationDiscoverer;
    private readonly ISuiteEnvironmentProvider _environmentProvider;

    private readonly RelayObservable<IReadOnlyCollection<Uri>> _domainsObservable;

    private readonly DisposableBag _disposables;

    #endregion

    #region Constructors

    public SuiteServiceDiscoveryDomainsFetchSource(IConfigurationDiscoverer configurationDiscoverer, ISuiteEnvironmentProvider environmentProvider)
    {
        Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
        Check.NotNull(environmentProvider, nameof(environmentProvider));

        _configurationDiscoverer = configurationDiscoverer;
        _environmentProvider = environmentProvider;

        _domainsObservable = new RelayObservable<IReadOnlyCollection<Uri>>();

        _disposables = new DisposableBag(1);
    }

    #endregion

    #region Properties

    public IObservable<IReadOnlyCollection<Uri>> DomainsObservable => _domainsObservable;

    #endregion

    #region Methods

    public void Initialize()
    {
        _disposables.Add(_configurationDiscoverer.GetObservable(SectionKeys.ServiceDiscovery).Subscribe(OnServiceDiscoveryConfigChanged));
        _environmentProvider.EnvironmentChanged += OnEnvironmentProviderEnvironmentChanged;
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        _environmentProvider.EnvironmentChanged -= OnEnvironmentProviderEnvironmentChanged;
        _domainsObservable.OnCompleted();
        _disposables.Dispose();
    }

    #endregion

    #region Private Members

    private void OnServiceDiscoveryConfigChanged(IRawSection section)
    {
        PublishDomainsToObservable(section, _environmentProvider.Environment);
    }

    private void OnEnvironmentProviderEnvironmentChanged(object? sender, EventArgs args)
    {
        // The handler returns at once. Failures in the reload are reported to subscribers through
        // OnError inside ReloadConfigurationAndPublishDomains rather than lost with the discarded
        // task.
        _ = Task.Run(ReloadConfigurationAndPublishDomains);
    }

    /// <summary>
    /// URIs are chosen in a fixed order. For the Default environment with a deployments array,
    /// those URLs are used as-is and nothing else is read. Otherwise, the first entityAssignments
    /// array entry whose environment matches the environment name case-insensitively supplies its
    /// urls. If entityAssignments is instead an object with a logon array, each logon URL is cut to
    /// scheme and authority. Any other shape yields an empty list, and a malformed URL makes new
    /// Uri throw.
    /// </summary>
    private static IReadOnlyCollection<Uri> CreateDomainsFromDiscoveredConfig(IRawSection section, SuiteEnvironment environment)
    {
        List<Uri> result = [];

        JObject jsonSection = section.ToJsonObject();

        // The Default environment without a deployments array falls through to the
        // entityAssignments checks below.
        if (environment == SuiteEnvironment.Default && jsonSection["deployments"] is JArray deployments)
        {
            string[]? urls = deployments.ToObject<string[]>();

            if (urls != null)
            {
                foreach (string url in urls)
                {
                    result.Add(new Uri(url));
                }
            }

            return result;
        }

        if (jsonSection["entityAssignments"] is JArray entityAssignments)
        {
            // Entries without an environment field are skipped, and only the first match is used.
            JToken? entityAssignment = entityAssignments.FirstOrDefault(x => x["environment"] is { } environmentToken
                                     && string.Equals(environmentToken.ToString(), environment.Name, StringComparison.OrdinalIgnoreCase));

            if (entityAssignment != null)
            {
                if (entityAssignment["urls"] is JArray urls
                 && urls.ToObject<string[]>() is { } serviceUrls)
                {
                    foreach (string url in serviceUrls)
                    {
                        result.Add(new Uri(url));
                    }
                }
            }
        }
        else if (jsonSection["entityAssignments"]?["logon"] is JArray logonUrls
              && logonUrls.ToObject<string[]>() is { } serviceUrls)
        {
            foreach (string url in serviceUrls)
            {
                var uri = new Uri(url);
                result.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)));
            }
        }

        return result;
    }

    private async Task ReloadConfigurationAndPublishDomains()
    {
        try
        {
            // Any exception, including one thrown while parsing the section or building a Uri, is
            // forwarded to subscribers through OnError below.
            IRawSection config = await _configurationDiscoverer.GetObservable(SectionKeys.ServiceDiscovery).GetNextAsync().ConfigureAwait(false);

            PublishDomainsToObservable(config, _environmentProvider.Environment);
        }
        catch (Exception ex)
        {
            _domainsObservable.OnError(ex);
        }
    }

    private void PublishDomainsToObservable(IRawSection section, SuiteEnvironment environment)
    {
        IReadOnlyCollection<Uri> domains = CreateDomainsFromDiscoveredConfig(section, environment);

        _domainsObservable.OnNext(domains);
    }

    #endregion
}
