/*
 * Builds the client's composition graph as one ordered, lazily produced sequence of components. An
 * inline component registers the core singletons and three container-scope services. The registrar
 * is then seeded with default values, and the fixed library and product components follow. After
 * those come one reflection module per transport and per client feature-toggle assembly pattern,
 * and last the browser, account, debugging and startup-command components. Because the sequence
 * comes from an iterator, each registration and each yield runs only as the consumer advances
 * through it.
 */
using App.Common.Sdk.Diagnostics;
using Foundation.AuraPlatform;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Events;
using Foundation.Common.Time;
using Foundation.Common.Web;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Diagnostics.Launcher;
using Foundation.Promotions;
using Foundation.Rpc;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Feature;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Diagnostics;
using Foundation.Sdk.Features;
using Foundation.Sdk.Ipc;
using Foundation.ServiceDiscovery;
using Foundation.Tracking;
using Foundation.Update;
using Newtonsoft.Json;
using Foundation.Annotations;
using App.Common.Sdk.ServiceDiscovery;
using Foundation.Auth;
using NLog.Common;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Client.Consent;
using Suite.Client.Debugging;
using Suite.Client.Settings;
using Suite.Client.StartupCommands;
using Suite.Client.Tracking;
using Suite.Client.Update;
using Suite.Common;
using Suite.Common.Account;
using Suite.Common.Browser;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Diagnostics;
using Suite.Common.ServiceDiscovery;
using Suite.Common.Tracking;
using Suite.Common.Web;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using Assembly = System.Reflection.Assembly;

namespace Suite.Client {
	/// <summary>
	/// Keeps the value-provider registrar only to seed defaults partway through enumeration. The
	/// constructor rejects a null registrar, so the failure shows at construction and not midway
	/// through building the graph.
	/// </summary>
	public sealed class SuiteComponent : AggregatedComponent {
		readonly IValueProviderRegistrar valueProviderRegistrar_;

		public SuiteComponent( IValueProviderRegistrar valueProviderRegistrar ) {
			Check.NotNull( valueProviderRegistrar, nameof( valueProviderRegistrar ) );

			valueProviderRegistrar_ = valueProviderRegistrar;
		}

		/// <summary>
		/// The yield order here is the composition order that the existing comment below relies on,
		/// so moving an entry changes what is already registered before it.
		/// </summary>
		protected override IEnumerable<ICompositionComponent> EnumerateComponents() {
			yield return CompositionComponent.Create( registrar => {
				registrar.RegisterSingleton<IEventBus, EventBus>();
				registrar.RegisterSingleton<IHttpChannelMessageHandlerFactory, HttpChannelMessageHandlerFactory>();
				registrar.RegisterSingleton<IHttpChannelFactory, HttpChannelFactory>();
				registrar.RegisterSingleton<IRegistryDataContainerFactory, RegistryDataContainerFactory>();
				registrar.RegisterSingleton<IRegistryKeyFactory, RegistryKeyFactory>();
				registrar.RegisterSingleton<IRegistryWatchPool, RegistryWatchPool>();
				registrar.RegisterSingleton<IDataContainerCatalog, ClientDataContainerCatalog>();
				// IDataContainer gets no instance of its own: the factory resolves the catalog
				// singleton and returns its UserDataContainer, so anything asking for
				// IDataContainer shares the catalog's user container.
				registrar.RegisterSingleton<IDataContainer>( registry => registry.GetInstance<IDataContainerCatalog>().UserDataContainer );
				registrar.RegisterSingleton<ICommunicationInvalidatedActions, CommunicationInvalidatedActions>();
				registrar.RegisterSingleton<IUserConsentHistorian, UserConsentHistorian>();
				registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
				registrar.RegisterSingleton<Versions.IVersionsInfo, Versions.VersionsInfo>();
				// This is registered as a decorator and not as a plain singleton, so
				// ClientFeatureManager wraps the IFeatureManager registration instead of taking
				// its place.
				registrar.RegisterSingletonDecorator<IFeatureManager, Configuration.ClientFeatureManager>();
				registrar.RegisterSingleton<Launchers.IUltraVpnLauncherService, Launchers.UltraVpnLauncherService>();
				registrar.RegisterSingleton<Launchers.ITotalCleanerLauncherService, Launchers.TotalCleanerLauncherService>();
				registrar.RegisterSingleton<PrivacyPolicy.IPrivacypolicyPresenterService, PrivacyPolicy.PrivacyPolicyPresenterService>();
				registrar.RegisterSingleton<ICohortDependantFeatures, CohortDependantFetures>();
				// These three are appended to the container scope as concrete types, with no
				// interface mapping.
				registrar.AppendContainerScopeService<DiagnosticSessionService>();
				registrar.AppendContainerScopeService<TriggeredDiagnosticSessionService>();
				registrar.AppendContainerScopeService<RemoteLogFlushControl>();
			} );

			// These shared defaults are registered while the enumeration is walked, after the
			// first component is yielded and before the rest, so they exist before any later
			// component is composed.
			// The keys are the ones the service registers and the shared readers ask for.
			valueProviderRegistrar_.Register<IAuthToken>( "AuthToken", Valuable.Create<IAuthToken>( AuthToken.Invalid ) );
			valueProviderRegistrar_.Register<AuthState>( "AuthState", Valuable.Create( AuthState.Unauthorized ) );
			valueProviderRegistrar_.Register<Bool>( "IsPremium", Valuable.Create( Bool.False ) );
			valueProviderRegistrar_.Register<Bool>( SdkValueProvider.IsTestEnvironment, Valuable.Create( Bool.False ) );
			valueProviderRegistrar_.Register<Bool>( ValueKeys.Connectivity.TrafficDiverted, Valuable.Create( Bool.False ) );
			// Unlike the values above, this is a plain value provider whose text is fixed when
			// this line runs. For example, a process whose friendly name is App.exe gets
			// App.exe-IPC- followed by a fresh GUID, so two processes from the same executable get
			// different names.
			valueProviderRegistrar_.Register<String>( "IpcName", ValueProvider.Create( $"{AppDomain.CurrentDomain.FriendlyName}-IPC-{Guid.NewGuid()}" ) );

			yield return new SuiteCommonWebComponent();
			yield return new SdkModularityComponent();
			yield return new FeatureModularityComponent();
			yield return new DiagnosticsComponent();
			// This is yielded right after DiagnosticsComponent with canOverrideRegistration set,
			// so the DiagnosticsLauncher registration is permitted even where an
			// IDiagnosticsLauncher is already registered.
			yield return CompositionComponent.Create( x => x.RegisterSingleton<IDiagnosticsLauncher, DiagnosticsLauncher>( canOverrideRegistration: true ) );
			yield return new FeaturesCoreComponent();
			yield return new Suite.Common.ServiceDiscovery.AuraPlatformServiceDiscoveryComponent();
			yield return new ServiceDiscoveryComponent();
			yield return new App.Common.Sdk.ServiceDiscovery.ExperimentsServiceDiscoveryComponent();
			yield return new Foundation.Promotions.PromotionComponent();
			yield return new ApplicationUpdateClientComponent();
			yield return new AuraPlatformComponent();
			yield return new Tracking.SuiteClientTrackingComponent();
			yield return new Suite.Common.Tracking.SuiteCommonTrackingComponent();
			yield return new SuiteProductCommonComponent();
			yield return new RpcCommonComponent();
			yield return new ClientCommunicationComponent();
			yield return new SettingsComponent();


			// One reflection module is yielded for each transport pattern, in the order the
			// patterns are enumerated. If the pattern list is empty, nothing is yielded here and
			// enumeration continues.
			foreach ( var assemblyPatternName in AssemblyPatterns.EnumerateTransportAssemblyPatterns() ) {
				yield return ReflectionModule.All( assemblyPatternName, "Transport" );
			}
			// Feature-toggle modules follow every transport module and come before the four
			// components at the end of the sequence.
			foreach ( var assemblyPatternName in AssemblyPatterns.EnumerateClientFeatureToggleAssemblyPatterns() ) {
				yield return ReflectionModule.All( assemblyPatternName, "FeatureToggle" );
			}

			yield return new BrowserComponent();
			yield return new ClientAccountComponent();
			yield return new ClientDebuggingComponent();
			yield return new StartupCommandsComponent();
		}
	}
}
