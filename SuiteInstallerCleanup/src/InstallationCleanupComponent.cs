using Calvotor.Sdk.ProtectedService.Communication.Client;
using Calvotor.Sdk.ProtectedService.Communication.Common.Ipc;
using Calvotor.Sdk.ProtectedService.Communication.Common.Ipc.NamedPipe;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Time;
using Foundation.Common.Web;
using Foundation.Composition;
using Foundation.Logging.NLog;
using Foundation.Sdk;
using Foundation.SystemInstallation;
using Foundation.SystemInstallation.Executor;
using Foundation.Tracking;
using NLog;
using Suite.Common;
using Suite.Common.EnvironmentInfo;
using Suite.Common.Tracking;
using Suite.Installer.Cleanup.TelmeTo;
using Suite.Installer.Cleanup.Bundle;
using Suite.Installer.Cleanup.Executor;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.InnoSetup;
using Suite.Installer.Cleanup.Msi;
using Suite.Installer.Cleanup.Operations;
using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;
using System.IO.Abstractions;
using System.Security.Claims;
using System.Security.Principal;
using App.Common.Sdk.Diagnostics;
using App.Common.Sdk;
using App.Common.Sdk.Tracking;
using App.Common.Sdk.Tracking.Gpr;
using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Microsoft.Extensions.Logging.Abstractions;

namespace Suite.Installer.Cleanup
{
    /// <summary>
    /// The flags are stored at construction and read only in Register, so they must be set before
    /// the component is added.
    /// </summary>
    public class InstallationCleanupComponent : ICompositionComponent
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly bool _bundleUninstall;
        private readonly bool _componentsUninstall;

        public InstallationCleanupComponent(bool bundleUninstall, bool componentsUninstall)
        {
            _bundleUninstall = bundleUninstall;
            _componentsUninstall = componentsUninstall;
            Logger.Info("Building component settings: BundleUninstall = {0}, ComponentsUninstall = {1}", _bundleUninstall, _componentsUninstall);
        }
        
        /// <summary>
        /// The operations run in the order they are appended here, and the comment on
        /// DeleteLegacyFilesOperation relies on that order.
        /// </summary>
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            registrar.AddComponent<NLogComponent>();
            registrar.AddComponent<SystemInstallationComponent>();

            registrar.AddComponent(CompositionComponent.Create(e =>
            {
                e.AddComponent<DiagnosticsComponent>();
                e.AddComponent<TrackingComponent>();
                e.AddComponent<GprTrackingComponent>();
                e.AddComponent<Foundation.ServiceDiscovery.ServiceDiscoveryComponent>();

                e.AddComponent(CompositionComponent.Create(x =>
                {
                    // A local catalog holding only the fixed values registered below, not a
                    // persisted settings store.
                    var dummyValueProvider = new ValueProviderCatalog();
                    // Read by service discovery's channel and by the report addresses; the service
                    // registers the same defaults.
                    dummyValueProvider.Register<Bool>(ValueKeys.Connectivity.TrafficDiverted, Valuable.Create(Bool.False));
                    dummyValueProvider.Register<Bool>("IsExperimentOverridesAvailable", Valuable.Create(Bool.False));
                    x.RegisterInstance<IValueProviderCatalog>(dummyValueProvider);
                    x.RegisterSingleton<IProductInstance, SuiteProductInstance>();
                    // Backed by DummyDataContainerCatalog, which keeps nothing on disk.
                    x.RegisterSingleton<IDataContainerCatalog, DummyDataContainerCatalog>();
                    x.RegisterSingleton<IDataContainer, DummyDataContainer>();
                    x.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
                    x.RegisterSingleton<IHttpChannelMessageHandlerFactory, HttpChannelMessageHandlerFactory>();
                    x.RegisterSingleton<IHttpChannelFactory, HttpChannelFactory>();
                    x.RegisterSingleton<IEnvironmentInfoProvider, EnvironmentInfoProvider>();
                    x.AppendContainerScopeService<SuiteGlobalPropertiesAppender>();
                    // Points the unsent-event file to the temporary folder, because the cleanup
                    // removes the product's data folders.
                    x.RegisterSingleton<IGprEventRecordStoragePathProvider, GprEventRecordStoragePathProvider>();
                }));
            }));

            registrar.RegisterSingleton<IBundlePackageDetector, BundlePackageDetector>();
            registrar.RegisterSingleton<IBundleUninstaller, BundleUninstaller>();
            registrar.RegisterSingleton<IRegistryServiceRemover, RegistryServiceRemover>();
            registrar.RegisterSingleton<IServiceStopper, ServiceStopper>();
            // RegistryServiceRemover is registered once against three interfaces.
            // InstallationCleanup reads NeedReboot through IRebootRequiredStateProvider.
            registrar.RegisterSingleton(new[] { typeof(IRebootScheduler), typeof(IRebootRequiredStateProvider), typeof(ISystemRebootManager) },
                typeof(RebootManager));

            registrar.RegisterSingleton<IFileSystem, System.IO.Abstractions.FileSystem>();
            registrar.RegisterSingleton<IFileSystemWatcherFactory, FileSystemWatcherFactory>();
            registrar.RegisterSingleton<IPathRemover, PathRemover>();
            registrar.RegisterSingleton<IPathRemoveOnStartupScheduler, PathRemoveOnStartupScheduler>();

            registrar.RegisterSingleton<ICheckDllLoader, CheckDllLoader>();
            registrar.RegisterSingleton<IEngineInstallationPathProvider, EngineInstallationPathProvider>();

            // Registers SystemChangesExecutor as a decorator of ISystemChangesExecutor.
            // RegistryServiceRemover and other users of that interface therefore receive the
            // wrapped executor.
            registrar.RegisterSingletonDecorator<ISystemChangesExecutor, SystemChangesExecutor>();

            registrar.RegisterSingleton<IMsiServiceFreeDelayProvider, MsiServiceFreeDelayProvider>();
            registrar.RegisterSingleton<IInnoSetupPackageDetector, InnoSetupPackageDetector>();
            registrar.RegisterSingleton<IInnoSetupUninstaller, InnoSetupUninstaller>();

            registrar.RegisterSingleton<IWatchDogService, WatchDogService>();
            registrar.RegisterSingleton<IIpcClient, NamedPipeClient>();
            registrar.RegisterSingleton<IProtectedServiceClient, ProtectedServiceClient>();

            // The watchdog removal is always first. For example, with bundleUninstall false and
            // componentsUninstall true, it is followed by the six package uninstalls and then by
            // the stop operations.
            registrar.AppendToSingletonCollection<IOperation, UnInstallWatchDogService>();
            // Runs only when the bundle itself is to be uninstalled.
            if (_bundleUninstall)
            {
                registrar.AppendToSingletonCollection<IOperation, UninstallSuiteBundleOperation>();
            }
            // Uninstalls each component package on its own, then the legacy package. All of these
            // run before the stop and delete steps below.
            if (_componentsUninstall)
            {
                registrar.AppendToSingletonCollection<IOperation, UninstallAppX64MsiOperation>();
                registrar.AppendToSingletonCollection<IOperation, UninstallTapDriverOperation>();
                registrar.AppendToSingletonCollection<IOperation, UninstallAvAuraEngineX64MsiOperation>();
                registrar.AppendToSingletonCollection<IOperation, UninstallAvAuraDriversX64MsiOperation>();
                registrar.AppendToSingletonCollection<IOperation, UninstallCleanupX86MsiOperation>();
                registrar.AppendToSingletonCollection<IOperation, UninstallLegacyDravofenPackageOperation>();
            }
            // Processes and services are stopped before their services are deleted and their files
            // are removed. Files held by running processes could otherwise fail to delete.
            registrar.AppendToSingletonCollection<IOperation, StopSuiteProcessesAndServicesOperation>();
            registrar.AppendToSingletonCollection<IOperation, StopLegacyProcessesAndServicesOperation>();
            registrar.AppendToSingletonCollection<IOperation, StopAvAuraProtectedServiceOperation>();
            registrar.AppendToSingletonCollection<IOperation, UnprotectAvSdkProtectedServiceOperation>();
            registrar.AppendToSingletonCollection<IOperation, StopAvAuraProcessesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteSuiteServiceOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvDalrotiaServicesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraServicesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteVpnSdkServicesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteLegacyDravofenServiceOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAnchorFreeTAPDriver>();

            // File removal comes after every service has been stopped and deleted.
            registrar.AppendToSingletonCollection<IOperation, DeleteSuiteFilesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraFilesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraRansomwareTrapsOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteShellIntegrationOperation>();
            // Reads the legacy install folder from its Uninstall entry, so it goes before that
            // entry is deleted below.
            registrar.AppendToSingletonCollection<IOperation, DeleteLegacyFilesOperation>();

            // Registry entries and package caches are removed last. For each package, the cache
            // operation comes before the registry operation.
            registrar.AppendToSingletonCollection<IOperation, DeleteSuiteRegistryEntriesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraRegistryEntriesOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteLegacyDravofenNetworkAdapterOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteLegacyDravofenPackageRegistryOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteSuiteBundlePackageCacheOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteSuiteBundleRegistryOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAppX64MsiPackageCacheOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAppX64MsiRegistryOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraEngineX64MsiPackageCacheOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraEngineX64MsiRegistryOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraDriverX64MsiPackageCacheOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteAvAuraDriverX64MsiRegistryOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteCleanupX86MsiPackageCacheOperation>();
            registrar.AppendToSingletonCollection<IOperation, DeleteCleanupX86MsiRegistryOperation>();

            // InstallationCleanup receives the IOperation collection built above.
            registrar.RegisterSingleton<IInstallationCleanup, InstallationCleanup>();
        }
        /// <summary>
        /// Both properties return the same MemoryDataContainer, so user data and system data share
        /// one in-memory store that lasts only as long as the process.
        /// </summary>
        private sealed class DummyDataContainerCatalog : IDataContainerCatalog
        {
            public DummyDataContainerCatalog()
            {
                SystemDataContainer = UserDataContainer = new MemoryDataContainer();
            }

            public IDataContainer UserDataContainer { get; }
            public IDataContainer SystemDataContainer { get; }
        }

        /// <summary>
        /// The cleanup deletes the product's data folders, so the error reports not yet sent are
        /// kept in the temporary folder.
        /// </summary>
        private sealed class GprEventRecordStoragePathProvider : IGprEventRecordStoragePathProvider
        {
            /// <summary>
            /// The result is &lt;temp&gt;\GprTracking\GraphqlEventsCaptured.gz, evaluated once per
            /// instance.
            /// </summary>
            public string FilePath { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GprTracking", "GraphqlEventsCaptured.gz");
        }
    }
}
