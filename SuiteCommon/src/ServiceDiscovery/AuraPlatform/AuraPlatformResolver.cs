/*
 * Picks the domain set for the running suite environment. It keeps the discovered config in a
 * value holder, waits for its first load, and then returns the root config for the default
 * environment or the matching named entry otherwise.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.ServiceDiscovery.Configuration;

namespace Suite.Common.ServiceDiscovery.AuraPlatform;

internal class AuraPlatformResolver : IAuraPlatformResolver, IDisposable
{
    public AuraPlatformResolver(
        IServiceConfigurationDiscoverer<AuraPlatformConfig> configurationDiscoverer,
        ISuiteEnvironmentProvider suiteEnvironmentProvider
    ) {
        _configurationDiscoverer =
            Check.NotNull( configurationDiscoverer, nameof(configurationDiscoverer) );
        // The holder owns the discovered value for this instance's lifetime and is released in
        // Dispose.
        _configHolder =
            _configurationDiscoverer.ToValueHolder();
        _suiteEnvironmentProvider = suiteEnvironmentProvider;
    }

    public void Dispose() {
        _configHolder.Dispose();
    }

    public async Task<AuraPlatformInfo> GetAuraPlatformForCurrentConfigAsync() {
        var environment = _suiteEnvironmentProvider.Environment;
        // Reading Value before initialization completes could miss the discovered config, so each
        // call waits first.
        await _configHolder.WaitInitializedAsync().ConfigureAwait( false );
        var apConfig = _configHolder.Value;
        if ( environment == SuiteEnvironment.Default ) {
            return apConfig;
        }

        // Matching ignores case, so an environment named "Prod" selects an entry named "prod";
        // First throws InvalidOperationException when no entry matches.
        return apConfig.Environments.First( x =>
            string.Equals( x.EnvironmentName, environment.Name, StringComparison.OrdinalIgnoreCase )
        );
    }

    private readonly IServiceConfigurationDiscoverer<AuraPlatformConfig> _configurationDiscoverer;
    private readonly ISuiteEnvironmentProvider _suiteEnvironmentProvider;
    private readonly SynchronousValueHolder<AuraPlatformConfig> _configHolder;
}
