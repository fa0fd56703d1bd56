/*
 * Declares the contracts of a service discovery layer. Configuration sections are keyed by
 * SectionKey and carry raw bytes plus metadata and custom data. Callers subscribe to a section
 * through an observable and can shape the request through a parameters builder callback. Internal
 * interfaces split the work into a cache keyed by section and parameters, a periodic section
 * updater, an HTTP channel, certificate validation and per-request reporting.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Common.Web;

namespace Foundation.ServiceDiscovery
{
	/// <summary>
	/// Chosen per section through IServiceDiscoveryApiVersionProvider.GetApiVersion and applied to
	/// a request with IServiceDiscoveryParametersBuilder.SetApiVersion.
	/// </summary>
	public enum ServiceDiscoveryApiVersion
	{
		V1,
		V2
	}
	public interface IEmbeddedConfiguration
	{
		/// <summary>
		/// NotNullWhen(true) lets callers use rawSection without a null check only after a true
		/// return.
		/// </summary>
		bool TryGetEmbeddedSection(SectionKey sectionKey, [NotNullWhen(true)] out IRawSection? rawSection);
	}
	public interface IServiceDiscoveryApiVersionProvider
	{
		ServiceDiscoveryApiVersion GetApiVersion(SectionKey sectionKey);
	}
	public interface IServiceDiscoveryDomainsFetchSource
	{
		IObservable<IReadOnlyCollection<Uri>> DomainsObservable { get; }
	}
	/// <summary>
	/// Handed to the callbacks passed to GetObservable and to
	/// IServiceDiscoveryParametersFiller.Fill, which write into it.
	/// </summary>
	public interface IServiceDiscoveryParametersBuilder
	{
		void SetApiVersion(ServiceDiscoveryApiVersion apiVersion);

		void SetParameter(string parameterName, string value);
	}
	/// <summary>
	/// String labels for the origins a section value can come from.
	/// </summary>
	public static class ServiceDiscoverySources
	{
		public const string Api = "cdms";

		public const string Embedded = "embedded";

		public const string Cache = "cache";

		public const string Fallback = "fallback";

		public const string Quirk = "quirk";
	}
	public interface IBatchedConfigurationDiscoverer : IConfigurationDiscoverer
	{
		/// <summary>
		/// The caller disposes the returned object to close the batch.
		/// </summary>
		IDisposable OpenBatch();
	}
	public interface IConfigurationDiscoverer
	{
		/// <summary>
		/// buildParametersAction is nullable, so a caller may pass null and add no parameters.
		/// </summary>
		IObservable<IRawSection> GetObservable(SectionKey key, Reason reason, Action<IServiceDiscoveryParametersBuilder>? buildParametersAction);
	}
	public interface IRawSection : ISection
	{
		/// <summary>
		/// Kept as raw bytes, so parsing is left to whoever consumes the section.
		/// </summary>
		ReadOnlyMemory<byte> Value { get; }
	}
	public interface ISection
	{
		SectionKey SectionKey { get; }

		SectionMetadata Metadata { get; }

		SectionCustomData CustomData { get; }
	}
	public interface IServiceDiscoveryControls
	{
		/// <summary>
		/// One overload refreshes the listed queries, and the other takes only a Reason.
		/// </summary>
		void RequestSectionsUpdate(IReadOnlyCollection<SectionParametersQuery> queryKeys);

		void RequestSectionsUpdate(Reason reason);
	}
	public interface IServiceDiscoveryEvents
	{
		event EventHandler<ValueEventArgs<IReadOnlyCollection<SectionParametersQuery>>>? ConfigurationQueryFailed;
	}
	public interface IServiceDiscoveryParametersFiller
	{
		void Fill(SectionKey sectionKey, IServiceDiscoveryParametersBuilder builder);
	}
}
namespace Foundation.ServiceDiscovery.Configuration
{
	public interface IServiceConfigurationDiscoverer<out TEntity>
	{
		TEntity DefaultConfiguration { get; }

		/// <summary>
		/// TEntity is covariant (out), so a discoverer of a derived entity type can be used where
		/// one of its base type is expected.
		/// </summary>
		IObservable<TEntity> GetObservable(Action<IServiceDiscoveryParametersBuilder>? buildParametersAction);
	}
}
namespace Foundation.ServiceDiscovery.Internal
{
	internal interface IQuirkedConfiguration
	{
		/// <summary>
		/// Unlike TryGetEmbeddedSection, this signature gives no non-null guarantee on a true
		/// return.
		/// </summary>
		bool TryGetQuirkedSection(SectionKey sectionKey, out IRawSection? rawSection);
	}
	internal interface ISectionUpdater
	{
		TimeSpan UpdateInterval { get; }

		IEnumerable<SectionParametersQuery> CurrentlyConsumedSections { get; }

		Task UpdateSections(IReadOnlyCollection<SectionParametersQuery> queryKeys, CancellationToken cancellationToken);
	}
	internal interface IServiceDiscoveryCache
	{
		/// <summary>
		/// Lookup, update and clear all take the same pair of section key and parameters, so one
		/// key with different parameters is treated as a separate entry.
		/// </summary>
		bool TryGetCachedSection(SectionKey sectionKey, ServiceDiscoveryParameters parameters, [NotNullWhen(true)] out IRawSection? section);

		void UpdateCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters, IRawSection section);

		void ClearCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters);
	}
}
namespace Foundation.ServiceDiscovery.Internal.Web
{
	internal interface ICdmsDomainsSource
	{
		IObservable<IReadOnlyCollection<Uri>> DomainsObservable { get; }
	}
	internal interface ICdmsHttpChannel
	{
		/// <summary>
		/// The callback receives the HttpChannel and the token, and its generic result is passed
		/// back to the caller.
		/// </summary>
		Task<T> InvokeAsync<T>(Func<HttpChannel, CancellationToken, Task<T>> func, CancellationToken cancellationToken);
	}
	internal interface ICertificateValidationContext
	{
		bool CertificateSubstituted { get; }

		/// <summary>
		/// Takes the certificate, chain and SslPolicyErrors that .NET TLS validation callbacks
		/// supply.
		/// </summary>
		bool Validate(System.Security.Cryptography.X509Certificates.X509Certificate? certificate, System.Security.Cryptography.X509Certificates.X509Chain? chain, System.Net.Security.SslPolicyErrors errors);
	}
	internal interface IConfigurationDistributionApi
	{
		Task<QuerySectionsResponse> QuerySectionsAsync(ServiceDiscoveryParameters parameters, ServiceDiscoveryQuery query, CancellationToken cancellationToken);
	}
}
namespace Foundation.ServiceDiscovery.Internal.Web.Reporting
{
	internal interface ISdApiReport
	{
		void Error(Exception exception);

		void Success(Newtonsoft.Json.Linq.JObject? responseBody, bool isInTunnel);
	}
	internal interface ISdApiReportingService
	{
		/// <summary>
		/// May return null, so callers check for a report before calling Error or Success on it.
		/// </summary>
		ISdApiReport? BeginReport(Uri baseAddress, Newtonsoft.Json.Linq.JObject requestBody, Reason reason);
	}
}
