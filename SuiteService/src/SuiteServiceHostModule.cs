/*
 * Builds the service host's composition module, named "Host", by listing the components it
 * contributes to the service registry. The Components getter yields a fixed sequence of product,
 * SDK, diagnostics, discovery, account, tracking, update and settings components. It then yields
 * reflection scans over host assemblies and over each transport and feature-toggle assembly
 * pattern. One of those components wraps RegisterServices, which registers the host's own services
 * and initial shared values through the value provider registrar kept from the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Time;
using Foundation.Common.Web;
using Foundation.Composition;
using Foundation.Diagnostics.Launcher;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Diagnostics;
using Foundation.Sdk.Ipc;
using Microsoft.Extensions.Logging;
using Suite.Common;
using Suite.Common.Account;
using Suite.Common.Web;
using Suite.Service.Account.Auth;
using Suite.Service.ServiceProcess;
using Suite.Service.Scheduling;
using Suite.Service.Scheduling.Internal;

namespace Suite.Service
{
    public sealed class SuiteServiceHostModule : UnloadableModule<IServiceRegistry>
    {
        /// <summary>
        /// The plugin behavior loads the plugins the reflection scan registers.
        /// </summary>
        public SuiteServiceHostModule(ILogger<UnloadableModule<IServiceRegistry>> logger, IApplicationModule parent, IValueProviderRegistrar valueProviderRegistrar)
            : base(logger, parent, new PluginModuleBehavior())
        {
            // Kept because RegisterServices only runs once its wrapping component is applied, well
            // after construction; a null registrar fails here instead of during registration.
            _valueProviderRegistrar = Check.NotNull(valueProviderRegistrar, nameof(valueProviderRegistrar));
        }

        #region UnloadableModule members
        /// <summary>
        /// Also used as the group label for the host's own reflection scan below.
        /// </summary>
        public override string Name => "Host";

        /// <summary>
        /// Built with yield, so every enumeration creates new component instances in this order.
        /// </summary>
        protected override IEnumerable<ICompositionComponent> Components
        {
            get
            {
                yield return new Suite.Common.SuiteProductCommonComponent();
                // Wraps RegisterServices so the host's own registrations join the other components
                // in sequence.
                yield return CompositionComponent.Create(RegisterServices);
                yield return new SdkModularityComponent();
                yield return new App.Common.Sdk.Diagnostics.DiagnosticsComponent();
                yield return new Suite.Service.Diagnostics.AuraServiceDiagnosticsComponent();
                yield return CompositionComponent.Create(registrar =>
                    registrar.RegisterSingleton<IDiagnosticsLauncher, Suite.Common.Diagnostics.DiagnosticsLauncher>(true));
                yield return new Foundation.Sdk.Features.FeaturesCoreComponent();
                yield return new Foundation.ServiceDiscovery.ServiceDiscoveryComponent();
                yield return new App.Common.Sdk.ServiceDiscovery.ExperimentsServiceDiscoveryComponent();
                yield return new Suite.Common.ServiceDiscovery.AuraPlatformServiceDiscoveryComponent();
                yield return new Suite.Service.ServiceDiscovery.AuraServiceDiscoveryComponent();
                yield return new Suite.Service.Account.ServiceAccountComponent();
                yield return new Suite.Common.Browser.BrowserComponent();
                yield return new Suite.Service.Tracking.SuiteServiceTrackingComponent();
                yield return new Suite.Common.Tracking.SuiteCommonTrackingComponent();
                yield return new Suite.Service.Communication.CommunicationServerComponent();
                yield return new Suite.Service.Updates.ApplicationUpdatesComponent();
                yield return new Suite.Service.Settings.SettingsComponent();
                yield return new Suite.Service.Modularity.ServiceModularityComponent();
                yield return new Foundation.Networking.NetworkingComponent();
                yield return new Foundation.Memory.MemoryManagerComponent();
                yield return new Foundation.Sdk.Process.PlatformComponent();
                yield return new Suite.Service.CredentialManager.SuiteCredentialManagerComponent();
                // Scans assemblies matching the pattern and labels them with Name, "Host";
                // transports and feature toggles get separate labels below.
                yield return ReflectionModule.All("Suite.Service.*.dll", Name);

                // One reflection module per transport pattern; if there are no patterns, no
                // transport scan is added.
                foreach (var pattern in AssemblyPatterns.EnumerateTransportAssemblyPatterns())
                {
                    yield return ReflectionModule.All(pattern, "Transport");
                }

                foreach (var pattern in AssemblyPatterns.EnumerateServiceFeatureToggleAssemblyPatterns())
                {
                    yield return ReflectionModule.All(pattern, "FeatureToggle");
                }
            }
        }

        /// <summary>
        /// Empty, so every component this module contributes goes through Components.
        /// </summary>
        protected override IEnumerable<ICompositionComponent> IsolatedComponents => Enumerable.Empty<ICompositionComponent>();
        #endregion

        #region Implementation
        private void RegisterServices(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IDataContainerCatalog, ServiceDataContainerCatalog>();
            // The factory asks the registry for the catalog and returns its UserDataContainer, so
            // resolving IDataContainer also creates the catalog.
            registrar.RegisterSingleton<IDataContainer>(registry => registry.GetInstance<IDataContainerCatalog>().UserDataContainer);
            registrar.AddComponent<SuiteCommonWebComponent>();
            registrar.RegisterSingleton<IComputerSystem, ComputerSystem>();
            // Wraps whatever IPathCatalog is already registered instead of replacing it, so a base
            // registration must exist.
            registrar.RegisterSingletonDecorator<IPathCatalog, ServicePathCatalogDecorator>();
            // The host's own feature toggles, beside those its plugins add.
            registrar.AppendToSingletonCollection<Foundation.Sdk.Features.Toggling.IFeatureToggleCatalog, FeatureToggleCatalog>();

            // Initial values for the shared keys: a false flag, an invalid auth token, a null API
            // token and an unauthorized state until other code sets them.
            _valueProviderRegistrar.Register<Bool>(Definitions.IapProductValue, Valuable.Create(Bool.False));
            _valueProviderRegistrar.Register<IAuthToken>(Definitions.AuthTokenValue, Valuable.Create<IAuthToken>(AuthToken.Invalid));
            _valueProviderRegistrar.Register<string>(Definitions.UnifiedApiTokenValue, Valuable.Create<string>(null));
            _valueProviderRegistrar.Register<AuthState>(Definitions.AuthStateValue, Valuable.Create(AuthState.Unauthorized));
            _valueProviderRegistrar.Register<Bool>(SdkValueProvider.IsTestEnvironment, Valuable.Create(Bool.False));
            _valueProviderRegistrar.Register<Bool>(ValueKeys.Connectivity.TrafficDiverted, Valuable.Create(Bool.False));
            // Read by the tracking's user type property; nothing here tells employees apart.
            _valueProviderRegistrar.Register<Bool>("IsEmployee", Valuable.Create(Bool.False));
            // Read by the Heap application id; configuration may send non-test builds to production.
            _valueProviderRegistrar.Register<Bool>("UseProductionHeapAppId", Valuable.Create(Bool.False));
            // Read by the event tracking's backend addresses; no experiment overrides here.
            _valueProviderRegistrar.Register<Bool>("IsExperimentOverridesAvailable", Valuable.Create(Bool.False));

            // Container-scope services are tied to the container's lifetime instead of being
            // resolved on request.
            registrar.AppendContainerScopeService<ClientStartupOnLoadService>();
            registrar.RegisterSingleton<IClientLauncherService, ClientLauncherService>();
            registrar.RegisterSingleton<IUSBScanUIEvents, USBScanUIEvents>();

            // Each diagnostic session service appears in two roles: as a container-scope service
            // and, below, as a session state provider in the collection.
            registrar.AppendContainerScopeService<DiagnosticSessionService>();
            registrar.AppendContainerScopeService<TriggeredDiagnosticSessionService>();
            registrar.AppendToSingletonCollection<IDiagnosticSessionStateProvider, DiagnosticSessionService>();
            registrar.AppendToSingletonCollection<IDiagnosticSessionStateProvider, TriggeredDiagnosticSessionService>();
            // Added after both session services, so it follows them in the container-scope
            // sequence.
            registrar.AppendContainerScopeService<RemoteLogFlushControl>();

            // The scheduler depends on the calendar time service registered just before it; the
            // timetable and execution history are registered as concrete singletons.
            registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
            registrar.RegisterSingleton<ICalendarScheduler, CalendarScheduler>();
            registrar.RegisterSingleton<ScheduleTimetable>();
            registrar.RegisterSingleton<ScheduleExecutionHistory>();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set once in the constructor and only read in RegisterServices.
        /// </summary>
        private readonly IValueProviderRegistrar _valueProviderRegistrar;
        #endregion
    }
}
