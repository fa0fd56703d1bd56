using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AvEngineSetup;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Aura;
using Calvotor.Common;
using Calvotor.Common.Config;
using Foundation.AuraPlatform.Antivirus;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Power;
using Foundation.Common.Process;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Diagnostics.Launcher;
using Foundation.Logging.NLog;
using Foundation.Memory;
using Foundation.Networking;
using Foundation.Sdk;
using Foundation.Sdk.Diagnostics;
using Foundation.Sdk.Features;
using Foundation.Sdk.Process;
using Foundation.Tracking;
using Foundation.Update;
using Foundation.Tracking.Distribution.Events;
using Microsoft.Win32;
using Suite.Common.Av.Configuration;
using Suite.Common.Scheduling;
using Suite.Service.Scheduling;

namespace Program.Tests.Engine
{
    /// <summary>
    /// The antivirus engine as the service's antivirus plugin composes it (AvCommonComponent and
    /// AvAuraComponent), over the native engine stand-in (stubs/AvEngine) with its MSI packages
    /// registered by the stand-in setup, started through IAvLauncher. The host's own services are
    /// plain ones: data under a temporary folder, no platform behind the online scan.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        /// <summary>
        /// WaitFor uses this one-minute limit for every condition.
        /// </summary>
        private static readonly TimeSpan StartTimeout = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Where the product's installer leaves its folders, under the brand of AppConfig.
        /// </summary>
        private const string InstallationKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Calvotor";

        public EngineFixture()
        {
            // A new folder for each fixture, so runs never share engine data.
            Folder = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The packages are registered before the installation key is written, and Dispose
            // undoes the two in the same order.
            EngineSetup.Install();
            // Writing under HKEY_LOCAL_MACHINE needs administrator rights.
            using (var installation = Registry.LocalMachine.CreateSubKey(InstallationKey))
            {
                installation.SetValue("InstallLocation", Folder);
                installation.SetValue("PackageListLocation", Path.Combine(Folder, "PackageList.json"));
            }

            // Unvalidated, as the service loads its plugin modules: the on-access scan gives the
            // allow list's symlink resolver itself.
            Container = new SimpleInjectorCompositor().Create("Engine")
                .WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
                .AddComponent<NLogComponent>()
                .AddComponent(new HostComponent(Folder))
                .AddComponent<AvCommonComponent>()
                .AddComponent<AvAuraComponent>()
                .Build();

            // StartAsync finishing does not mean the engine is running. The wait below polls until
            // both the engine and the on-access scan report ready.
            Container.GetInstance<IAvLauncher>().StartAsync().GetAwaiter().GetResult();
            WaitFor(() => Container.GetInstance<IEngineManager>().State == EngineState.Running
                          && Container.GetInstance<IOnAccessScanStateProvider>().State == AvOnAccessScanState.Enabled);
        }

        public string Folder { get; }

        public ICompositionContainer Container { get; }

        public void Dispose()
        {
            // Teardown runs in reverse of setup: stop the engine, then dispose the container,
            // uninstall the packages, drop the key, and delete the folder last, once nothing
            // writes there.
            Container.GetInstance<IAvLauncher>().StopAsync().GetAwaiter().GetResult();
            Container.Dispose();
            EngineSetup.Uninstall();
            // false: a key that is already gone does not throw.
            Registry.LocalMachine.DeleteSubKeyTree(InstallationKey, false);
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// The condition is checked first, so one that is already true returns at once. Otherwise
        /// it is polled every 50 ms until it holds, or throws TimeoutException after StartTimeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + StartTimeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The engine did not get there in time.");
                }

                Thread.Sleep(50);
            }
        }

        private sealed class HostComponent : ICompositionComponent
        {
            private readonly string _folder;

            public HostComponent(string folder) => _folder = folder;

            public void Register(ICompositionRegistrar registrar)
            {
                registrar.RegisterInstance(new AppConfig("Calvotor", "Test"));
                registrar.RegisterInstance<IPathCatalog>(new PathCatalog(_folder));
                registrar.RegisterSingleton<IDataContainer, MemoryDataContainer>();
                registrar.RegisterSingleton<IRegistryDataContainerFactory, RegistryDataContainerFactory>();
                registrar.RegisterSingleton<IRegistryKeyFactory, RegistryKeyFactory>();
                registrar.RegisterSingleton<IRegistryWatchPool, RegistryWatchPool>();
                // The signed-out token under the key the service gives it.
                var values = new ValueProviderCatalog();
                values.Register<IAuthToken>("AuthToken", Valuable.Create<IAuthToken>(AuthToken.Invalid));
                registrar.RegisterInstance<IValueProviderCatalog>(values);
                registrar.RegisterSingleton<IMemoryManager, MemoryManager>();
                registrar.RegisterSingleton<IThreadAffinityManager, ThreadAffinityManager>();
                registrar.RegisterSingleton<IProcessManager, ProcessManager>();
                registrar.RegisterSingleton<ISystemBootTimeProvider, SystemBootTimeProvider>();
                registrar.RegisterSingleton<IPlatformResolver, PlatformResolver>();
                // Transient: each request gets a new Awake, and disposing it does nothing.
                registrar.RegisterTransient<IPreventSleepTask, Awake>();
                registrar.RegisterSingleton<ICalendarScheduler, NoSchedule>();
                registrar.RegisterSingleton<IFeatureManager, AllFeatures>();
                // One Product instance serves both interfaces.
                registrar.RegisterSingleton<IProductInstance, IInstallationInfo, Product>();
                // One NoTracking instance serves all three interfaces and drops every event.
                registrar.RegisterSingleton<IMetaEventTracker, IEventTracker, IGlobalPropertyAppender, NoTracking>();
                registrar.RegisterSingleton<IDiagnosticsLauncher, NoDiagnostics>();
                // NoPlatform is registered twice. It holds no state, so sharing one instance or
                // not makes no difference.
                registrar.RegisterSingleton<IAntivirusApi, NoPlatform>();
                registrar.RegisterSingleton<IAuthTokenExpirationChecker, NoPlatform>();
                registrar.RegisterSingleton<INetworkConnectivityProvider, Offline>();
                // This appends to the collection separately from the IDiagnosticsLauncher
                // registration above.
                registrar.AppendToSingletonCollection<IDiagnosticSessionStateProvider, NoDiagnostics>();
            }
        }

        private sealed class PathCatalog : IPathCatalog
        {
            public PathCatalog(string folder)
            {
                ApplicationCommonDataPath = Path.Combine(folder, "common");
                ApplicationLocalDataPath = Path.Combine(folder, "local");
                WriteRootCommonDataPath = Path.Combine(folder, "data");
                // The installation path is the test's output folder, not Folder.
                ApplicationInstallationPath = AppDomain.CurrentDomain.BaseDirectory;
            }

            public string ApplicationCommonDataPath { get; }

            public string ApplicationLocalDataPath { get; }

            public string WriteRootCommonDataPath { get; }

            public string ApplicationInstallationPath { get; }
        }

        private sealed class Awake : IPreventSleepTask
        {
            public void Dispose()
            {
            }
        }

        private sealed class NoSchedule : ICalendarScheduler
        {
            /// <summary>
            /// Anything that tries to schedule during the tests fails here instead of running
            /// later.
            /// </summary>
            public IScheduledOperation Schedule(ScheduleRule rule, Func<CancellationToken, Task> taskFunc) =>
                throw new NotSupportedException("The tests schedule nothing.");
        }

        private sealed class AllFeatures : IFeatureManager
        {
            public event EventHandler<FeatureChangedEventArgs> FeatureChanged { add { } remove { } }

            /// <summary>
            /// Only the Av feature is enabled. FeatureChanged is never raised, so this never
            /// changes.
            /// </summary>
            public bool IsFeatureEnabled(FeatureKey featureKey) => featureKey == AvFeatureKeys.Av;
        }

        private sealed class Product : IProductInstance, IInstallationInfo
        {
            /// <summary>
            /// Taken once when the instance is made. The last update and install times are the same
            /// moment.
            /// </summary>
            public DateTimeOffset InstallationTime { get; } = DateTimeOffset.Now;
            public DateTimeOffset LastUpdateTime => InstallationTime;
            public DateTimeOffset LastInstallTime => InstallationTime;

            public string PrimaryCanonicalName => "Calvotor";
            public string PartnerApiCarrierID => string.Empty;
            public string FullImageName => typeof(Product).Assembly.Location;
            public string DisplayName => "Calvotor";
            public string ProductName => "Calvotor";
            public string AlternativeCanonicalName => "Calvotor";
            public string Brand => "Calvotor";
            public string AlternativeBrand => "Calvotor";
            public Version Version => new Version(1, 0);
            public int Release => 0;
            public string PackageId => string.Empty;
            public IValueProvider<string> Channel => null;
            public IValueProvider<string> ServiceDiscoveryChannel => null;
            public IValueProvider<string> DeviceHash => null;
            public bool IsTestBuild => true;
        }

        private sealed class NoTracking : IMetaEventTracker, IEventTracker, IGlobalPropertyAppender
        {
            public void AddGlobalProperty(string name, object value)
            {
            }

            public void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
            {
            }

            public void Track<TEvent>(TEvent instance, EventMetadata forcedMetadata = null) where TEvent : class
            {
            }
        }

        private sealed class NoDiagnostics : IDiagnosticsLauncher, IDiagnosticSessionStateProvider
        {
            /// <summary>
            /// Handlers are never stored, so these events never fire and the session stays
            /// disabled.
            /// </summary>
            public event EventHandler IsDiagnisticSessionEnabledChanged { add { } remove { } }
            public bool IsDiagnisticSessionEnabled => false;
            public bool IsAvailable => false;
            public Task ReportErrorAsync(Exception exception) => Task.CompletedTask;
            public Task ReportCrashAsync(Exception exception) => Task.CompletedTask;
            public Task LaunchAndWaitAsync(string arguments = null, bool asAdmin = false) => Task.CompletedTask;
            public void LaunchDiagnosticApp(bool asAdmin = false)
            {
            }
        }

        private sealed class NoPlatform : IAntivirusApi, IAuthTokenExpirationChecker
        {
            /// <summary>
            /// Every online scan fails with HttpRequestException, as when no platform can be
            /// reached.
            /// </summary>
            public Task<IReadOnlyDictionary<string, OnlineScanResponse>> OnlineScanAsync(IAuthToken accessToken, IEnumerable<OnlineScanRequest> requests, CancellationToken cancellationToken) =>
                throw new HttpRequestException("No platform here.");

            public Task<IReadOnlyDictionary<string, Uri>> GetUploadFilesUrlsAsync(IAuthToken accessToken, IEnumerable<UploadFileUrlRequest> files) =>
                throw new HttpRequestException("No platform here.");

            /// <summary>
            /// The token is always expired, and refreshing does nothing, so it stays expired.
            /// </summary>
            public bool IsAuthTokenExpired(IAuthToken token) => true;

            public void RefreshAuthToken()
            {
            }
        }

        private sealed class Offline : INetworkConnectivityProvider
        {
            /// <summary>
            /// Always offline. Both waits return false at once, without waiting for the timeout or
            /// the token.
            /// </summary>
            public bool IsConnected => false;
            public bool IsConnectedToInternet => false;
            public event ValueEventHandler<bool> IsConnectedChanged { add { } remove { } }
            public event ValueEventHandler<bool> IsConnectedToInternetChanged { add { } remove { } }
            public Task<bool> WaitForInternetConnection(CancellationToken token) => Task.FromResult(false);
            public Task<bool> WaitForInternetConnection(TimeSpan timeout, CancellationToken token) => Task.FromResult(false);
        }
    }
}
