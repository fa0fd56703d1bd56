using System;
using Foundation.Common.Data;

namespace Foundation.ServiceDiscovery.Unified.Configuration
{
    /// <summary>
    ///     • The addresses the unified service discovery is reached at for one set of parameters.
    /// </summary>
    public sealed class UnifiedSDConfiguration
    {
        public UnifiedSDConfiguration(IValueProvider<Uri> apiEndpoint)
        {
            ApiEndpoint = Annotations.Check.NotNull(apiEndpoint, nameof(apiEndpoint));
        }

        public IValueProvider<Uri> ApiEndpoint { get; }
    }

    /// <summary>
    ///     • Gives the unified service discovery's configuration for a set of parameters.
    /// </summary>
    public interface IConfigurationProvider
    {
        UnifiedSDConfiguration GetConfiguration(ServiceDiscoveryParameters parameters);
    }
}
