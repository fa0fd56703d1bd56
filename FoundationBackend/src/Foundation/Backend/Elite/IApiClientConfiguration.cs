using System;
using Foundation.Backend.Antiblocking;
using Foundation.Common.Data;
using Foundation.UnifiedApi;

namespace Foundation.Backend.Elite
{
	/// <summary>
	/// Public settings the API client reads: endpoint, authorization token and client metadata.
	/// </summary>
	public interface IApiClientConfiguration
	{
        /// <summary>
        /// Gets the <see cref="Endpoint"/> value provider for the backend APIs.
        /// </summary>
		IValueProvider<Uri> Endpoint { get; }
        /// <summary>
        /// Gets the authorization token provider.
        /// </summary>
        IValueProvider<string> AuthorizationToken { get; }
        /// <summary>
        /// Gets the client metadata.
        /// </summary>
        /// <returns>Client metadata</returns>
        ClientMetadata GetClientMetadata();
	}

    /// <summary>
    /// The internal API client configuration.
    /// </summary>
    internal interface IApiClientConfigurationInternal : IApiClientConfiguration
    {
        /// <summary>
        /// Gets the domain cycler.
        /// </summary>
        IDomainCycler DomainCycler { get; }
        /// <summary>
        /// Creates new metadata instance.
        /// </summary>
        /// <returns>Metadata instance.</returns>
        ClientMetadata CreateMetadata();
    }
}
