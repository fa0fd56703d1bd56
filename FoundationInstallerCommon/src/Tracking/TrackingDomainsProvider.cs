/*
 * Chooses the reporting endpoint for tracking. On first use it fetches primary and backup domain
 * lists from the web discovery service, and each request picks one domain at random and turns it
 * into an HTTPS report URL. The fetch runs once inside a thread-safe Lazy; Initialize starts it
 * early, and both getters await it before choosing. When the online list is empty, or its chosen
 * domain cannot be built into a URL, the default lists are used instead. A failed fetch is logged
 * and leaves the online lists empty.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common.ServiceDiscovery;
using Newtonsoft.Json.Linq;

namespace Foundation.Installer.Common.Tracking;

internal sealed class TrackingDomainsProvider : ITrackingDomainsProvider, IInitializable
{
    /// <summary>
    /// GetRandomDomain returns this marker for an empty list, and GetDomain compares against it to
    /// switch to the defaults.
    /// </summary>
    private static readonly Uri BlankUri = new("about:blank");

    private readonly IWebDiscoveryService _webDiscoveryService;
    private readonly ITrackingApiCallSource _trackingApiCallSource;
    private readonly ILogger _logger;
    private readonly Random _random = new();
    private readonly Uri[] _defaultPrimaryDomains;
    private readonly Uri[] _defaultBackupDomains;
    private readonly Lazy<Task> _initTask;
    private Uri[] _onlinePrimaryDomains = Array.Empty<Uri>();
    private Uri[] _onlineBackupDomains = Array.Empty<Uri>();

    public TrackingDomainsProvider(
        ILogger logger,
        ITrackingApiCallSource trackingApiCallSource,
        IServiceDiscoveryResourcesProvider serviceDiscoveryResourcesProvider,
        IWebDiscoveryService webDiscoveryService)
    {
        _logger = Check.NotNull(logger);
        _trackingApiCallSource = Check.NotNull(trackingApiCallSource);
        Check.NotNull(serviceDiscoveryResourcesProvider);
        _webDiscoveryService = Check.NotNull(webDiscoveryService);

        _defaultPrimaryDomains = serviceDiscoveryResourcesProvider.GetReportingDomainsPrimary();
        _defaultBackupDomains = serviceDiscoveryResourcesProvider.GetReportingDomainsBackup();

        // ExecutionAndPublication runs InitDomains at most once even with concurrent callers, and
        // all callers share the same task.
        _initTask = new(InitDomains, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public void Initialize()
        => _ = _initTask.Value;

    public async Task<Uri> GetPrimaryDomainAsync()
    {
        await _initTask.Value.ConfigureAwait(false);
        return GetDomain(true);
    }

    public async Task<Uri> GetBackupDomainAsync()
    {
        await _initTask.Value.ConfigureAwait(false);
        return GetDomain(false);
    }

    /// <summary>
    /// Keeps the host and port of the domain, forces HTTPS, and replaces the path with api/report/
    /// followed by the call source's ApiCallName.
    /// </summary>
    private Uri BuildReportingUri(Uri domain)
        => new UriBuilder(domain)
        {
            Scheme = Uri.UriSchemeHttps,
            Path = $"api/report/{_trackingApiCallSource.ApiCallName}"
        }
        .Uri;

    private async Task InitDomains()
    {
        try
        {
            var domainsConfig = await GetDomainsConfig().ConfigureAwait(false);
            // A null config is only logged; MapToUri then yields empty arrays, so the defaults
            // apply.
            if (domainsConfig is null)
                _logger.Log("JSON is invalid");

            _onlinePrimaryDomains = MapToUri("primary", domainsConfig);
            _onlineBackupDomains = MapToUri("backup", domainsConfig);
        }
        catch (Exception ex)
        {
            _logger.Log("Cannot download reporting domains. Exception:{0}{1}", Environment.NewLine, ex);
        }
    }

    private Uri GetDomain(bool primary)
    {
        var domain = primary ? _onlinePrimaryDomains : _onlineBackupDomains;

        var uri = GetRandomDomain(domain);
        if (uri != BlankUri)
        {
            try
            {
                return BuildReportingUri(uri);
            }
            catch (UriFormatException)
            {
            }
        }

        domain = primary ? _defaultPrimaryDomains : _defaultBackupDomains;
        uri = GetRandomDomain(domain);

        return BuildReportingUri(uri);
    }

    private Uri GetRandomDomain(IReadOnlyList<Uri> domains)
    {
        if (domains.Count == 0)
            return BlankUri;

        return domains[_random.Next(0, domains.Count)];
    }

    private async Task<JToken> GetDomainsConfig()
    {
        var serviceSections = await _webDiscoveryService.RequestSections(new[] { "reporting_domains" }).ConfigureAwait(false);
        // Walks sections, then reporting_domains, then value, and returns null when any level is
        // missing.
        return serviceSections["sections"]?["reporting_domains"]?["value"];
    }

    internal static Uri[] MapToUri(string key, JToken cfg)
        => cfg?[key]?.Select(t => new Uri($"https://{t}")).ToArray() ?? Array.Empty<Uri>();
}
