/*
 * Decides whether a VPN connection attempt can use partner-provided nodes and, if so, builds the
 * parameters for it. GetConnectionAttemptPrerequisites checks settings flags, logs in through the
 * state service to obtain a partner access token, asks the SDK client for nodes at the mapped
 * virtual location, and reports route configuration to the tracking service. It returns either a
 * success result carrying ConnectionAttemptCreationParameters or the shared
 * UnifiedConnectionNotPossible result. Each node request is wrapped in a
 * BeginOperation/EndOperation pair on the tracking service.
 */
namespace Foundation.UnifiedAuthentication.Vpn
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Security;
	using System.Threading.Tasks;

	using Backend;
	using Backend.Common;
	using Backend.UnifiedSdk;
	using Backend.UnifiedSdk.NodeDiscovery;

	using Common;
	using Common.Reactive;
	using Common.Rpc.Authentication.Vpn;

	using Foundation.Annotations;
	using Foundation.Vpn;
	using Foundation.Vpn.Identity;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using NLog;

	using Settings;

	using ServiceDiscovery;

	using Tracking;

	using State;

	using UnifiedApi;

	using UnifiedSDK.Core.Model;
	using UnifiedSDK.Tunnel.Model.Exceptions;

	using ResponseResult = UnifiedSDK.Core.Model.Enums.ResponseResult;
	using SdkProtocol = UnifiedSDK.Core.Model.Enums.Protocol;

	internal sealed class UnifiedConnectionAttemptPrerequisitesService : IUnifiedConnectionAttemptPrerequisitesService
	{
		private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Used for login, error tracking, operation tracking and route reports; the next reason is
		/// used only for configuration discovery in GetRoutes.
		/// </summary>
		private static readonly Reason HardcodedAuthenticationReason =
			new Reason("UnifiedConnectionAttemptPrerequisites", Reason.ReasonTrigger.System);
		private static readonly Reason HardcodedPartnerAuthenticationReason =
			new Reason("UnifiedConnectionAttemptPrerequisites", Reason.ReasonTrigger.System);

		private readonly IUnifiedSdkApiClient unifiedSdkApiClient;
		private readonly IUnifiedAuthenticationTrackingService unifiedAuthenticationTrackingService;
		private readonly IConfigurationDiscoverer configurationDiscoverer;

		private readonly IUnifiedAuthenticationStateService stateService;

		/// <summary>
		/// Lookup table used by GetAgentName to turn a location code into the name sent to
		/// ProvideVpnNodes; entries whose value is string.Empty make that lookup yield an empty
		/// string instead of the code.
		/// </summary>
		private readonly Dictionary<string, string> virtualLocationMappings =
			new Dictionary<string, string>
			{
				{ "ecip02.nrt02-226.ec.prd", "ecip02.nrt02-226.ec.prd" },

				{ "ecip01.sth00-226.ec.prd", "ecip02.nrt02-226.ec.prd" },
				{ "ecip01.hkg10-226.ec.prd", "ecip02.nrt02-226.ec.prd" },
				{ "ecip01.yyz00-226.ec.prd", "ecip02.nrt02-226.ec.prd" },

				{ "pts", string.Empty },
				{ "Dev_ECv2", string.Empty },
				{ "Stag_ECv2", string.Empty },
				{ "RU_ECv2", string.Empty },
				{ "Prod", string.Empty },
				{ "DevInt4_ECv2", string.Empty }
			};

		public UnifiedConnectionAttemptPrerequisitesService(
			IUnifiedSdkApiClient unifiedSdkApiClient,
			IUnifiedAuthenticationTrackingService unifiedAuthenticationTrackingService,
			IConfigurationDiscoverer configurationDiscoverer,
			IUnifiedAuthenticationStateService unifiedAuthenticationStateService)
		{
			Check.NotNull(unifiedSdkApiClient, nameof(unifiedSdkApiClient));
			Check.NotNull(unifiedAuthenticationTrackingService, nameof(unifiedAuthenticationTrackingService));
			Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
			Check.NotNull(unifiedAuthenticationStateService, nameof(unifiedAuthenticationStateService));

			this.unifiedSdkApiClient = unifiedSdkApiClient;
			this.unifiedAuthenticationTrackingService = unifiedAuthenticationTrackingService;
			this.configurationDiscoverer = configurationDiscoverer;
			this.stateService = unifiedAuthenticationStateService;
		}

		/// <summary>
		/// Steps run in a fixed order: configuration flags, token, node request, route reporting,
		/// then the unified-protocol check. Because route reporting comes before that check, routes
		/// are reported even when the unified protocol is disabled.
		/// </summary>
		public async Task<ConnectionAttemptPrerequisitesResult> GetConnectionAttemptPrerequisites(
			IUnifiedAuthenticationSettings settings,
			VpnOptions options,
			Reason reason,
			Guid attemptID,
			ConnectionDiagnostics connectionDiagnostics,
			Protocol protocol,
			bool unifiedProtocolEnabled)
		{
			Check.NotNull(options, nameof(options));
			Check.NotNull(reason, nameof(reason));
			var virtualLocation = options.VirtualLocation;
			var authReportAttemptID = new UnifiedAuthenticationAttemptID(attemptID);

			// Both early exits skip login and the node request entirely and report fallback routes
			// with source None.
			if (!settings.UnifiedAuthEnabled)
			{
				logger.Info("Not using Node Discovery because Unified Authentication is disabled by configuration");
				return await UnifiedConnectionNotPossible(protocol, options, settings, authReportAttemptID).ConfigureAwait(false);
			}

			if (!settings.PartnerProvideRequestEnabled)
			{
				logger.Info("Not using Node Discovery because Provide request is disabled by configuration");
				return await UnifiedConnectionNotPossible(protocol, options, settings, authReportAttemptID).ConfigureAwait(false);
			}

			// A failed login yields null rather than an exception; providedVpnNodes then stays
			// null, yet a success result can still be returned later, with null carrier, nodes and
			// credentials.
			var partnerAccessToken = await GetPartnerAccessToken(HardcodedAuthenticationReason).ConfigureAwait(false);

			VpnNodeDiscoveryResultBase providedVpnNodes = null;

			if (partnerAccessToken == null)
			{
				logger.Error("Error trying to get partner access token, cannot use Node Discovery");
				LocationNotMapped(virtualLocation);
			}
			else
			{
				// VpnException and PlatformNotSupportedException raised while fetching nodes are
				// not caught here and leave this method; other failures come back as null.
				providedVpnNodes = getProvidedVpnNodes(
					protocol,
					authReportAttemptID,
					virtualLocation,
					partnerAccessToken,
					connectionDiagnostics);
			}

			// Non-Hydra protocols always use service routes; Hydra uses them only when
			// UnifiedRoutesEnabled, e.g. Hydra with that flag off gives false and the
			// Configuration source.
			var useServiceRoutes = protocol != Protocol.Hydra || settings.UnifiedRoutesEnabled;

			if (settings.RoutesReportingEnabled)
			{
				// Matches on the runtime type of the result; a null result matches no case, so
				// nothing is reported for it.
				switch (providedVpnNodes)
				{
					case HydraVpnNodeDiscoveryResult hydraVpnNodeDiscoveryResult:
					{
						var routesConfigurationString = hydraVpnNodeDiscoveryResult.RoutesConfigurationString;
						if (routesConfigurationString != null)
						{
							ReportRoutesConfiguration(authReportAttemptID, protocol, routesConfigurationString);
						}
						break;
					}
					case WireguardVpnNodeDiscoveryResult wireguardVpnNodeDiscoveryResult:
					{
						// WireGuard and IPSec results carry no ready-made route string, so their
						// server lists are serialized to a JSON array for the report.
						var routesConfigurationString = JsonConvert.SerializeObject(wireguardVpnNodeDiscoveryResult.ProvidedServers.Select(p => p.ForSerialization()));
						if (routesConfigurationString != null)
						{
							ReportRoutesConfiguration(authReportAttemptID, protocol, routesConfigurationString);
						}
						break;
					}
					case IpsecVpnNodeDiscoveryResult ipsecVpnNodeDiscoveryResult:
					{
						var routesConfigurationString = JsonConvert.SerializeObject(ipsecVpnNodeDiscoveryResult.ProvidedServers.Select(p => p.ForSerialization()));
						if (routesConfigurationString != null)
						{
							ReportRoutesConfiguration(authReportAttemptID, protocol, routesConfigurationString);
						}

						break;
					}
				}

				// Reached only for Hydra with unified routes disabled; the RoutesUnified section
				// is then read from configuration and reported as the Configuration source.
				if (!useServiceRoutes)
				{
					await ReportRoutesConfiguration(authReportAttemptID, protocol, SectionKeys.RoutesUnified, VpnRoutesSource.Configuration, options.VirtualLocation).ConfigureAwait(false);
				}
			}

			if (!unifiedProtocolEnabled)
			{
				logger.Info("Not using Node Discovery because the Unified protocol is disabled by configuration");
				return await UnifiedConnectionNotPossible(protocol, options, settings, authReportAttemptID).ConfigureAwait(false);
			}

			var attemptParameters =
				new ConnectionAttemptCreationParameters(
					VpnBackendMode.Partner,
					providedVpnNodes?.CarrierId,
					useServiceRoutes ? VpnRoutesSource.Service : VpnRoutesSource.Configuration,
					providedVpnNodes,
					GetNetworkCredentials(providedVpnNodes),
					partnerAccessToken);

			return new ConnectionAttemptPrerequisitesResult(true, attemptParameters);
		}

		/// <summary>
		/// Maps the protocol to its fallback configuration section before reporting; an unknown
		/// protocol throws ArgumentException only when routes reporting is enabled, otherwise the
		/// not-possible result is returned directly.
		/// </summary>
		private async Task<ConnectionAttemptPrerequisitesResult> UnifiedConnectionNotPossible(Protocol protocol, VpnOptions options, IUnifiedAuthenticationSettings settings, UnifiedAuthenticationAttemptID authReportAttemptID)
		{
			if (settings.RoutesReportingEnabled)
			{
				SectionKey sectionKey;
				switch (protocol)
				{
					case Protocol.Hydra:
						sectionKey = SectionKeys.Routes;
						break;
					case Protocol.WireGuard:
						sectionKey = SectionKeys.WireGuardServers;
						break;
					case Protocol.IPSec:
						sectionKey = SectionKeys.IPSecServers;
						break;
					default:
						throw new ArgumentException($"Unexpected protocol {protocol}");
				}

				await ReportRoutesConfiguration(authReportAttemptID, protocol, sectionKey, VpnRoutesSource.None, options.VirtualLocation).ConfigureAwait(false);
			}

			return ConnectionAttemptPrerequisitesResult.UnifiedConnectionNotPossible;
		}

		/// <summary>
		/// Swallows every exception from Login, logs it and returns null, so callers treat null as
		/// "no token".
		/// </summary>
		private async Task<string> GetPartnerAccessToken(Reason authReason)
		{
			try
			{
				var authenticationState = await this.stateService.Login(authReason).ConfigureAwait(false);
				return authenticationState.AccessToken;
			}
			catch (Exception e)
			{
				logger.Error(e, "Error trying to get partner access token");
				return null;
			}
		}

		/// <summary>
		/// Reports a client error under the Auth event type, tagged with the location code.
		/// </summary>
		private void LocationNotMapped(VpnLocation virtualLocation)
		{
			this.unifiedAuthenticationTrackingService
				.ReportGeneralError(
					TrackingEventType.Auth, HardcodedAuthenticationReason, ErrorType.Client, "LocationNotMapped", virtualLocation.Code);
		}

		/// <summary>
		/// Codes absent from the table pass through unchanged; for example
		/// "ecip01.sth00-226.ec.prd" becomes "ecip02.nrt02-226.ec.prd", while an unlisted code is
		/// returned as given. A null code throws from Dictionary.TryGetValue.
		/// </summary>
		private string GetAgentName(string oldCode)
		{
			return this.virtualLocationMappings.TryGetValue(oldCode, out var newCode)
				? newCode
				: oldCode;
		}

		/// <summary>
		/// Turns most request failures into a null result plus a diagnostics entry, so the caller
		/// continues without nodes.
		/// </summary>
		private VpnNodeDiscoveryResultBase getProvidedVpnNodes(
			Protocol protocol,
			UnifiedAuthenticationAttemptID attemptID,
			VpnLocation virtualLocation,
			string accessToken,
			ConnectionDiagnostics connectionDiagnostics)
		{
			try
			{
				return RequestProvidePartnerVpnNodes(
					protocol,
					attemptID,
					accessToken,
					virtualLocation);
			}
			catch (BackendRequestException e)
			{
				// This specific SDK result is escalated to a VpnException instead of being
				// absorbed as a null result.
				if (e.Result == ResponseResult.PartnerProvideRequestReturnedOnlyBrabeZaNodes)
				{
					throw new VpnException("VPNNodeDiscoveryReturnedOnlyBrabeZaNodes");
				}

				logger.Error(e, "Error fetching provided VPN nodes");
				connectionDiagnostics.AddError(
					$"[InsecureLoginPartnerAccessToken] {e.Message}");
				return null;
			}
			catch (PlatformNotSupportedException e)
			{
				// Recorded in diagnostics and then rethrown, so this failure aborts the whole
				// prerequisites call.
				logger.Error(e, $"[{nameof(UnifiedSdkModuleBootstrapper)}] [PlatformNotSupportedException] {e}");
				connectionDiagnostics.AddError(
					$"[InsecureLoginPartnerAccessToken] {e.Message}");
				throw;
			}
			catch (Exception e)
			{
				logger.Error(e, "Error fetching provided VPN nodes");
				connectionDiagnostics.AddError(
					$"[InsecureLoginPartnerAccessToken] {e.Message}");
				return null;
			}
		}

		/// <summary>
		/// Credentials exist only when nodes were provided; otherwise null is passed on to the
		/// attempt parameters.
		/// </summary>
		private static NetworkCredential GetNetworkCredentials(VpnNodeDiscoveryResultBase providedVpnNodes)
		{
			return providedVpnNodes == null
				? null
				: new NetworkCredential(providedVpnNodes.Username, providedVpnNodes.Password);
		}

		/// <summary>
		/// The finally block guarantees EndOperation after BeginOperation on every path, including
		/// the NotSupportedException for unknown protocols; the caught exception is stored in error
		/// so the tracking record reflects success or failure.
		/// </summary>
		private VpnNodeDiscoveryResultBase RequestProvidePartnerVpnNodes(
			Protocol protocol,
			UnifiedAuthenticationAttemptID attemptID,
			string partnerAccessToken,
			VpnLocation virtualLocation)
		{
			Exception error = null;
			try
			{
				this.unifiedAuthenticationTrackingService.BeginOperation(attemptID);

				// Translates the application protocol enum to the SDK's protocol enum; the first
				// switch rejects unsupported values before the location lookup runs.
				SdkProtocol protocol2;
				switch (protocol)
				{
					case Protocol.IPSec:
						protocol2 = SdkProtocol.IPSec;
						break;
					case Protocol.WireGuard:
						protocol2 = SdkProtocol.WireGuard;
						break;
					case Protocol.Hydra:
						protocol2 = SdkProtocol.Hydra;
						break;
					default:
						throw new NotSupportedException($"Protocol {protocol} not supported");
				}

				// The mapped name, not the raw code, is sent to the SDK; the tracking record in
				// the finally block still uses the raw virtualLocation.Code.
				var mappedVirtualLocation = GetAgentName(virtualLocation.Code);

				switch (protocol)
				{
					case Protocol.Hydra:
					case Protocol.WireGuard:
					case Protocol.IPSec:
						return
							this.unifiedSdkApiClient.ProvideVpnNodes(partnerAccessToken,
															  mappedVirtualLocation,
															  protocol2,
															  attemptID);
					default:
						throw new NotSupportedException($"Protocol {protocol} not supported");
				}
			}
			catch (Exception e)
			{
				error = e;
				throw;
			}
			finally
			{
				this.unifiedAuthenticationTrackingService.EndOperation(
					TrackingEventType.Auth,
					attemptID,
					HardcodedAuthenticationReason,
					AuthenticationBackend.Partner,
					null, error,
					protocol,
					virtualLocation.Code);
			}
		}

		/// <summary>
		/// Fetches the route section from configuration for the given location and reports it with
		/// the caller-chosen source, e.g. None for fallbacks or Configuration for unified routes.
		/// </summary>
		private async Task ReportRoutesConfiguration(UnifiedAuthenticationAttemptID authReportAttemptID, Protocol protocol, SectionKey sectionKey, VpnRoutesSource source, VpnLocation virtualLocation)
		{
			var routes = await GetRoutes(sectionKey, virtualLocation).ConfigureAwait(false);

			unifiedAuthenticationTrackingService.ReportRoutesConfiguration(HardcodedAuthenticationReason, authReportAttemptID, protocol, source, routes);
		}

		/// <summary>
		/// Reports an already-built route string, always labelled as the Service source.
		/// </summary>
		private void ReportRoutesConfiguration(UnifiedAuthenticationAttemptID authReportAttemptID, Protocol protocol, string routes)
		{
			this.unifiedAuthenticationTrackingService.ReportRoutesConfiguration(HardcodedAuthenticationReason, authReportAttemptID, protocol, VpnRoutesSource.Service, routes);
		}

		/// <summary>
		/// Takes the next value published for the section, scoped to the virtual location, and
		/// renders it as compact single-line JSON via Formatting.None.
		/// </summary>
		private async Task<string> GetRoutes(SectionKey key, VpnLocation virtualLocation)
		{
			var section = await this.configurationDiscoverer.GetObservable(key, HardcodedPartnerAuthenticationReason, builder => builder.WithVirtualLocation(virtualLocation))
									.GetNextAsync()
									.ConfigureAwait(false);
			var jObject = await section.ToJsonObjectAsync();
			return jObject.ToString(Formatting.None);
		}
	}
}
