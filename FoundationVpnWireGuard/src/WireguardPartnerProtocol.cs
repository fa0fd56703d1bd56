/*
 * Builds WireGuard connection attempts and connects them, using server-supplied ("unified")
 * parameters when a prerequisites check allows it and the base class's client-calculated path
 * otherwise. CreateConnectionAttemptAsync reads authentication settings, the per-location protocol
 * settings and the prerequisites result, then either delegates to the base class or returns a
 * loaded WireGuardPartnerConnectionConfiguration. ConnectAsync routes an attempt using a feature
 * flag read in the constructor and the attempt's backend mode. Only user-mode attempts with the
 * flag on reach ConnectAsync2, which authenticates a session, starts the tunnel through
 * SdkProvider.TunnelProvider and wraps it in a WireGuardPartnerConnection. ConnectAsync2 records
 * the outcome in the connection log consumer and completes that consumer on every exit.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using UnifiedSDK.Core.Model;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel;

using NLog;


using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;
using Foundation.Common.Networking;
using Foundation.Common.Reactive;
using Foundation.Networking;
using Foundation.Sdk;
using Foundation.Sdk.Features;
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.ServiceDiscovery.Configuration.UnifiedProtocols;
using Foundation.UnifiedAuthentication;
using Foundation.UnifiedAuthentication.Settings;
using Foundation.UnifiedAuthentication.State;
using Foundation.UnifiedAuthentication.Vpn;
using Foundation.Vpn.Identity;
using Foundation.Vpn.Reporting;
using Foundation.Vpn.Diagnostics;

namespace Foundation.Vpn.WireGuard
{
	/// <summary>
	/// Extends the client-calculated WireGuard path with the services needed for the unified path;
	/// the base constructor receives only the shared dependencies.
	/// </summary>
	internal class WireGuardPartnerProtocol : WireGuardProtocol
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger ();

		#region Constructors

		/// <summary>
		/// Null-checks only the six dependencies kept by this class; the rest are handed to the
		/// base constructor.
		/// </summary>
		public WireGuardPartnerProtocol (
			Foundation.Backend.Elite.IApiClient apiClient,
			WireGuardServerCatalog              serverCatalog,
			IFeatureManager                     featureManager,
			ILibraryLoader                      libraryLoader,
			IAuthorizationStringBuilderFactory  authorizationStringBuilderFactory,
			INetworkInterfaceCatalog            networkInterfaceCatalog,
			IProductInstance                    productInstance,
			IWireGuardConsumeFirewallRules      firewallRules,
			IConfigurationDiscoverer            configurationDiscoverer,
			IUnifiedAuthenticationSettingsProvider         unifiedAuthenticationSettingsProvider,
			IServiceConfigurationDiscoverer<UnifiedProtocolsSettings> vpnProtocolImplementationSetting,
			IUnifiedConnectionAttemptPrerequisitesService  unifiedConnectionAttemptPrerequisitesService,
			IVpnConnectionErrorReportingService            vpnConnectionErrorReportingService,
			IUnifiedAuthenticationStateService             unifiedAuthenticationStateService
			)
			: base (apiClient, serverCatalog, libraryLoader, authorizationStringBuilderFactory,
				networkInterfaceCatalog, productInstance, firewallRules, configurationDiscoverer)
		{
			Check.NotNull (featureManager,                    nameof (featureManager));
			Check.NotNull (unifiedAuthenticationSettingsProvider,        nameof (unifiedAuthenticationSettingsProvider));
			Check.NotNull (vpnProtocolImplementationSetting,  nameof (vpnProtocolImplementationSetting));
			Check.NotNull (unifiedConnectionAttemptPrerequisitesService, nameof (unifiedConnectionAttemptPrerequisitesService));
			Check.NotNull (vpnConnectionErrorReportingService,           nameof (vpnConnectionErrorReportingService));
			Check.NotNull (unifiedAuthenticationStateService,            nameof (unifiedAuthenticationStateService));

			this.featureManager                      = featureManager;
			this.unifiedAuthenticationSettingsProvider           = unifiedAuthenticationSettingsProvider;
			this.vpnProtocolImplementationSetting    = vpnProtocolImplementationSetting;
			this.unifiedConnectionAttemptPrerequisitesService    = unifiedConnectionAttemptPrerequisitesService;
			this.vpnConnectionErrorReportingService               = vpnConnectionErrorReportingService;
			this.unifiedAuthenticationStateService               = unifiedAuthenticationStateService;

			// Read once and kept in a readonly field, so ConnectAsync routes on the value seen at
			// construction; a later change to the feature takes effect only in a new instance.
			this.unifiedPasswordAuthenticationEnabled = this.featureManager.IsFeatureEnabled (
				FeatureKey.UnifiedPasswordAuthentication);
		}

		private readonly IFeatureManager                    featureManager;
		private readonly IUnifiedAuthenticationSettingsProvider          unifiedAuthenticationSettingsProvider;
		private readonly IServiceConfigurationDiscoverer<UnifiedProtocolsSettings> vpnProtocolImplementationSetting;
		private readonly IUnifiedConnectionAttemptPrerequisitesService unifiedConnectionAttemptPrerequisitesService;
		private readonly IVpnConnectionErrorReportingService          vpnConnectionErrorReportingService;
		private readonly IUnifiedAuthenticationStateService unifiedAuthenticationStateService;
		private readonly         Boolean                    unifiedPasswordAuthenticationEnabled;

		/// <summary>
		/// Gives base-class members the same manager this class received, since the base
		/// constructor is not passed it.
		/// </summary>
		protected override IFeatureManager FeatureManager => this.featureManager;

		#endregion

		#region Methods

		public override async Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptAsync (
			Guid     attemptID,
			VpnOptions    options,
			Reason   reason)
		{
			Check.NotNull (options, nameof (options));
			Check.NotNull (reason,  nameof (reason));

            var unifiedAuthenticationSettings = await this.unifiedAuthenticationSettingsProvider.GetSettings().ConfigureAwait(false);

			var connectionDiagnostics = new ConnectionDiagnostics();

			// Awaits a value from the discoverer's observable for the requested virtual location;
			// its WireGuardUnifiedEnabled flag is passed to the prerequisites service below.
			var unifiedProtocolsSettings = await this.vpnProtocolImplementationSetting.GetObservable (options.VirtualLocation).GetNextAsync ().ConfigureAwait (false);

			var unifiedProtocolsConnectionPrerequisitesResult = await this.unifiedConnectionAttemptPrerequisitesService.GetConnectionAttemptPrerequisites (
				unifiedAuthenticationSettings,
				options,
				reason,
				attemptID,
				connectionDiagnostics,
				Protocol.WireGuard,
                unifiedProtocolsSettings.WireGuardUnifiedEnabled).ConfigureAwait (false);

			// When the prerequisites rule out a unified connection, the whole attempt comes from
			// the base class, so ConnectAsync later receives whatever type the base produced.
			if (!unifiedProtocolsConnectionPrerequisitesResult.UnifiedConnectionPossible)
			{
				Logger.Trace ("Unified connection failed -> falling back to client calculated partner connection parameters.");

				var connectionAttempt = await base.CreateConnectionAttemptAsync (attemptID, options, reason).ConfigureAwait (false);

				return connectionAttempt;
			}

			// Parameters may be null here, giving a null NodeDiscoveryResult, but the property
			// initializer below then throws InvalidOperationException, so a unified attempt never
			// proceeds without a backend mode and routes source.
			var partnerConnectionConfiguration = new WireGuardPartnerConnectionConfiguration (
				this.ServerCatalog,
				LibraryLoader,
				this.ConfigurationDiscoverer,
				unifiedProtocolsConnectionPrerequisitesResult,
				unifiedProtocolsConnectionPrerequisitesResult.Parameters?.NodeDiscoveryResult,
				connectionDiagnostics
			);

			var properties = new VpnConnectionProperties(attemptID)
			{
				Reason = reason,
				BackendMode = unifiedProtocolsConnectionPrerequisitesResult.Parameters?.BackendMode ?? throw new InvalidOperationException(),
				RoutesSource = unifiedProtocolsConnectionPrerequisitesResult.Parameters?.RoutesSource ?? throw new InvalidOperationException()
			};

			// Loading uses CancellationToken.None, so the caller cannot cancel it; the loaded
			// configuration object is itself returned as the attempt info.
			partnerConnectionConfiguration.LoadConfiguration (options, properties, CancellationToken.None);

			return partnerConnectionConfiguration;
		}

		/// <summary>
		/// The direct cast throws InvalidCastException for any attempt that is not a
		/// WireGuardConnectionConfigurationBase.
		/// </summary>
		private static VpnBackendMode GetBackendMode (IVpnConnectionAttemptInfo e)
		{
			return ((WireGuardConnectionConfigurationBase)e).Properties.BackendMode;
		}

		/// <summary>
		/// Routing: flag off goes to the base connect; flag on with UserMode goes to ConnectAsync2;
		/// flag on with any other backend mode goes to the base. The cast at the start throws
		/// before routing if the attempt has another type.
		/// </summary>
		public override async Task<IVpnConnection> ConnectAsync (
			IVpnConnectionAttemptInfo   connectionAttemptInfo,
			IVpnConnectionLogConsumer   connectionLogConsumer,
			IVpnOperationDurationTracker durationMeter,
			CancellationToken           cancellationToken
		)
		{
			Check.NotNull (connectionAttemptInfo, nameof (connectionAttemptInfo));
			Check.NotNull (connectionLogConsumer, nameof (connectionLogConsumer));
			Check.NotNull (durationMeter, nameof (durationMeter));

			var connectionAttemptInfo2 = (WireGuardConnectionConfigurationBase)connectionAttemptInfo;

			if (this.unifiedPasswordAuthenticationEnabled)
			{
				if (GetBackendMode (connectionAttemptInfo) == VpnBackendMode.UserMode)
				{
					return await this.ConnectAsync2 (connectionAttemptInfo2, connectionLogConsumer, durationMeter, cancellationToken).ConfigureAwait (false);
				}
				else
				{
					return await base.ConnectAsync (connectionAttemptInfo2, connectionLogConsumer, durationMeter, cancellationToken).ConfigureAwait (false);
				}
			}
			else
			{
				return await base.ConnectAsync (connectionAttemptInfo2, connectionLogConsumer, durationMeter, cancellationToken).ConfigureAwait (false);
			}
		}

		/// <summary>
		/// Checks only partner configurations; other attempt types return at once. Reporting
		/// through the error service is its only effect, and it returns normally in both cases.
		/// </summary>
		protected override void ValidateBeforeConnect (IVpnConnectionAttemptInfo connectionAttemptInfo)
		{
			if (!(connectionAttemptInfo is WireGuardPartnerConnectionConfiguration connectionConfiguration))
				return;

			if (string.IsNullOrEmpty (connectionConfiguration.Prerequisites.Parameters?.Credentials?.UserName)
			   && connectionConfiguration.Properties.BackendMode == VpnBackendMode.UserMode)
			{
				vpnConnectionErrorReportingService.ReportInvalidConnectionAttemptError (connectionConfiguration.ConnectionDiagnostics);
			}
		}

		/// <summary>
		/// Adds one entry keyed by the domain's original string; with no config the address is
		/// IPAddress.Any and the port 0, as used by the failure paths of ConnectAsync2.
		/// </summary>
		private static IVpnConnectionLogConsumer FillConnectionLog (IVpnConnectionLogConsumer connectionLogConsumer, System.Uri serverDomain, WireGuardConfiguration config = null, string serviceName = null)
		{
			var connectedAddress = config == null ? IPAddress.Any : GetRemoteAddress (config);

			int isService = (serviceName == null) ? 1 : 0;

			connectionLogConsumer.AddEntry (new VpnConnectionLogEntry (
				serverDomain.OriginalString,
				connectedAddress,
				config?.RemotePort ?? 0,
				isService,
				0));

			return connectionLogConsumer;
		}

		/// <summary>
		/// Builds a single server entry from RemoteIP, placing the string in IPv4 or IPv6 by its
		/// parsed address family; for an IPv6 string IPv4 stays null and IPv6 holds it.
		/// IPAddress.Parse throws when RemoteIP is null or unparseable.
		/// </summary>
		private static Credentials CreateOpenVpnCredentials (WireGuardConfiguration e)
		{
			var ipAddress = IPAddress.Parse (e.RemoteIP);

			var result = new Credentials
			{
				Servers                 = { new ProvidedServer { Name = null, IPv4 = ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? e.RemoteIP : null , IPv6 = ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? e.RemoteIP : null} }
			};

			return result;
		}

		/// <summary>
		/// Cancellation is honoured before authentication and before the connection object is
		/// built, but the login and tunnel start steps do not stop early for it here.
		/// </summary>
		private async Task<IVpnConnection> ConnectAsync2 (
			WireGuardConnectionConfigurationBase connectionAttemptInfo,
			IVpnConnectionLogConsumer   connectionLogConsumer,
			IVpnOperationDurationTracker durationMeter,
			CancellationToken           cancellationToken)
		{
			this.ValidateBeforeConnect (connectionAttemptInfo);

			try
			{
				var wireguardSessionProvider = WireguardSessionFactory.Create (connectionAttemptInfo);

				cancellationToken.ThrowIfCancellationRequested ();

				durationMeter.TrackOperationStart ("Native.Authenticate");
				await wireguardSessionProvider.AuthenticateAsync (cancellationToken).ConfigureAwait (false);

				// The tunnel configuration and server configuration are read from the session only
				// after authentication has completed.
				var config = wireguardSessionProvider.CreateConfig();

				var serverConfiguration = wireguardSessionProvider.ServerConfiguration;

				// Both paths are stored on the instance; the config file name without its
				// extension is appended to Constant.TunSubDomain to form the service's short name,
				// so a file named wg0.conf contributes wg0.
				this.ServiceExePath = GetServiceExePath ();
				this.ConfigFilePath = this.BuildConfigPath ();

				var configFilenameShort = Path.GetFileNameWithoutExtension (this.ConfigFilePath);

				var serviceNameShort = Constant.TunSubDomain + configFilenameShort;
				var serviceNameLong = "WireGuard Tunnel " + this.ProductInstance.DisplayName;

				// Credentials from node discovery take precedence; only when that result or its
				// credentials are missing are they built from the server's remote IP.
				var credentials = (connectionAttemptInfo as WireGuardPartnerConnectionConfiguration)?.NodeDiscoveryResult?.Credentials ?? CreateOpenVpnCredentials (serverConfiguration);

				// Uses CancellationToken.None, so the caller's token does not cancel the login;
				// its access token goes into the tunnel parameters.
				var authState = await this.unifiedAuthenticationStateService.Login (new Reason ("tunnel.isupport.net.net.vpn", Reason.ReasonTrigger.User), CancellationToken.None);

				// Local network blocking is the inverse of the LocalNetworkAccess option; the
				// service's long name also serves as its description.
				var startTunnelParameters = new WireguardPartnerTunnelParameters
				{
					Config                      = config,
					EnablePreventIpLeak         = connectionAttemptInfo.Options.EnableIPLeakPrevention,
					BlockLocalNetworks          = !connectionAttemptInfo.Options.LocalNetworkAccess,
					EnableKillSwitch            = connectionAttemptInfo.Options.KillSwitch,
					Credentials                 = credentials,
					RouteViaVpnEnabled          = connectionAttemptInfo.Options.EnableRouteDomains,
					ServiceConfiguration        = new ServiceConfiguration
					{
						ShortName   = serviceNameShort,
						LongName    = serviceNameLong,
						Description = serviceNameLong
					},
					EnableLogging               = Quirks.Instance.Get<bool> (Quirk.EnableTunnelErrorTrace).Value,
					AccessToken                 = authState.AccessToken
				};

				try
				{
					durationMeter.TrackOperationStart ("Native.Start");
					SdkProvider.TunnelProvider.StartTunnel (startTunnelParameters, cancellationToken);
				}
				catch (Exception ex)
				{
					Logger.Debug (ex, "Native.StartTunnel failed");
					// Any start failure, including an HTTP one, surfaces as VpnAdapterException
					// with the original message and inner exception, so it bypasses the
					// HttpRequestException handler below and reaches the general catch.
					throw new VpnAdapterException (unchecked ((NetworkAdapterStatus)(-1)), ex.Message, ex);
				}

				IVpnConnection result;

				// IMPORTANT (KILL SWITCH): cancellation make sense until we have created a valid,
				// connected VpnConnection object; if something goes wrong after this point,
				// we must not abort the VPN connection but stop the tunnel.

				try
				{
					cancellationToken.ThrowIfCancellationRequested ();

					durationMeter.TrackOperationStart ("Native.CreateConnected");
					// On this success path the log entry carries the resolved remote address and
					// port of the server.
					FillConnectionLog (connectionLogConsumer, connectionAttemptInfo.Domain, serverConfiguration, this.ServiceName);

					cancellationToken.ThrowIfCancellationRequested ();
					
					result = new WireGuardPartnerConnection (
						SdkProvider.TunnelProvider,
						SdkProvider.Notifications,
						connectionAttemptInfo,
						wireguardSessionProvider,
						serverConfiguration,
						this.FirewallRules,
						this.ServiceExePath,
						this.featureManager
					);
				}
				catch (Exception ex)
				{
					Logger.Debug (ex, "Native.CreateConnected failed");
					
					// The started tunnel is stopped before the exception propagates; the outer
					// handlers then add their own log entry and rethrow or convert it.
					await SdkProvider.TunnelProvider.StopTunnelAsync(false).ConfigureAwait(false);

					throw;
				}

				return result;
			}
			catch (System.Net.Http.HttpRequestException ex)
			{
				// Network errors are converted to VpnException carrying only the original message.
				FillConnectionLog (connectionLogConsumer, connectionAttemptInfo.Domain, null, null);
				throw new VpnException (ex.Message);
			}
			catch
			{
				FillConnectionLog (connectionLogConsumer, connectionAttemptInfo.Domain, null, null);
				throw;
			}
			finally
			{
				// Runs on success and on every failure, after the log entries above have been
				// added.
				connectionLogConsumer.Complete();
			}
		}

		/// <summary>
		/// Returns IPAddress.Any when the configuration or its RemoteIP is null or the string does
		/// not parse, so a value such as "not-an-ip" yields Any rather than an exception.
		/// </summary>
		private static IPAddress GetRemoteAddress (WireGuardConfiguration e)
		{
			IPAddress ipAddress;
			if (e == null || e.RemoteIP == null) return IPAddress.Any;
			return IPAddress.TryParse (e.RemoteIP, out ipAddress) ? ipAddress : IPAddress.Any;
		}

		#endregion Methods
	}
}
