/*
 * Registers the suite's diagnostics services with the composition registrar. It wires storage
 * access, process management and the file gatherers whose output goes into diagnostic reports,
 * plus the diagnostics, session, user-info and repair services. Most services are singletons, so
 * one instance is shared by every consumer. DescriptionGatherer is registered as transient.
 * Several registrations build on earlier ones: the gatherers are appended to one IFilesGatherer
 * collection, and decorators wrap a service registered before them.
 */
using Calvotor.Aura.Common;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Process;
using Foundation.Common.Products;
using Foundation.Composition;
using Foundation.Diagnostics;
using Foundation.Diagnostics.AppDiagnostics;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Diagnostics.LogsGatherers.Filters;
using Foundation.ErrorTracking;
using Foundation.Sdk;
using Suite.Diagnostics.Filters;
using Suite.Diagnostics.Gatherers;
using Suite.Diagnostics.LogsGatherers;
using Suite.Diagnostics.Services;
using Suite.Diagnostics.Services.Repair;

namespace Suite.Diagnostics
{
	public sealed class SuiteDiagnosticsComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			// Validates only the registrar argument. Nothing is registered if it is null.
			registrar.NotNull(nameof(registrar));
			registrar.RegisterSingleton<IRegistryDataContainerFactory, RegistryDataContainerFactory>();
			registrar.RegisterSingleton<IRegistryKeyFactory, RegistryKeyFactory>();
			registrar.RegisterSingleton<IRegistryWatchPool, RegistryWatchPool>();
			registrar.RegisterSingleton<IDataContainerCatalog, DataContainerCatalog>();
			registrar.RegisterSingleton<IProcessManager, ProcessManager>();
			// Each AppendToSingletonCollection call adds one gatherer to the shared IFilesGatherer
			// collection, following the order of the calls in this method.
			registrar.AppendToSingletonCollection<IFilesGatherer, SuiteComponentsStateGatherer>(false, true);
			// Pulls in another component's registrations at this point, between the first gatherer
			// and the rest.
			registrar.AddComponent<AvAuraCommonComponent>();
			registrar.AppendToSingletonCollection<IFilesGatherer, TelmeToBinaryGatherer>(false, true);
			registrar.AppendToSingletonCollection<IFilesGatherer, TelmeToDriversLogFilesGatherer>(false, true);
			registrar.AppendToSingletonCollection<IFilesGatherer, MinidumpLogFilesGatherer>(false, true);
			registrar.AppendToSingletonCollection<IFilesGatherer, WebExtensionLogFilesGatherer>(false, true);
			registrar.AppendToSingletonCollection<IFilesGatherer, SuiteEventLogFilesGatherer>(false, true);
			registrar.AppendToSingletonCollection<IFilesGatherer, PangoVpnSdkLogFilesGatherer>(false, true);
			registrar.RegisterSingletonDecorator<ILogEnumerationProperties, LogEnumerationProperties>(false, true);
			registrar.RegisterSingleton<IDiagnosticToolLogFilesFilter, DiagnosticToolLogFilesFilter>();
			registrar.RegisterSingleton<IServiceNameProvider, ServiceNameProvider>();
			// Shared by AuraDiagnosticsService, which draws the identifier for each user report
			// from it.
			registrar.RegisterSingleton<IHashGenerator, HashGenerator>();
			registrar.RegisterSingleton<IAuraDiagnosticsService, AuraDiagnosticsService>();
			registrar.RegisterSingleton<IDiagnosticSessionService, DiagnosticSessionService>();
			// Transient, so each resolution gets a new DescriptionGatherer rather than a shared
			// one.
			registrar.RegisterTransient<IDescriptionGatherer, DescriptionGatherer>();
			// Both may override an earlier registration (the diagnostics component registers a no-op
			// prepender), so these replace it rather than being rejected.
			registrar.RegisterSingleton<IUserInfoProvider, UserInfoProvider>(canOverrideRegistration: true);
			registrar.RegisterSingleton<IApplicationLogFilesGathererCollectPrepender, ApplicationLogFilesGathererCollectPrepender>(canOverrideRegistration: true);
			registrar.RegisterSingleton<IInstalledProductsProvider, InstalledProductsProvider>();
			registrar.RegisterSingleton<IServicesPipeTimeoutService, ServicesPipeTimeoutService>();
			registrar.RegisterSingleton<IRebootRequiredService, RebootRequiredService>();
			// Wraps the RebootRequiredService registered on the line before. The decorator
			// registration depends on that base registration already being in place.
			registrar.RegisterSingletonDecorator<IRebootRequiredService, RebootRequiredAvDalrotiaService>(false, true);
			registrar.RegisterSingleton<IServicesPipeTimeoutFix, ServicesPipeTimeoutFix>();
			registrar.RegisterSingleton<IRebootRequiredFix, RebootRequiredFix>();
			// Registered against IOnlineSecurityFix, although the implementing type is specific to
			// one error.
			registrar.RegisterSingleton<IOnlineSecurityFix, OnlineSecurityHydraErrorFix>();
			registrar.RegisterSingleton<IInstallerCleanupRunner, InstallerCleanupRunner>();
		}
	}
}
