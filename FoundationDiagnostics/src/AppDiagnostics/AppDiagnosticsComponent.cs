/*
 * Wires the diagnostics feature into the composition container. Register maps each service
 * interface to an implementation, most of them as singletons. It also appends several
 * implementations, in the order written here, to the IUserSidProvider and IFilesGatherer
 * collections. Only the IFilesGatherer collection gets a plugin catalog, and that is registered
 * after its last appended gatherer.
 */
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Diagnostics.Backup;
using Foundation.Diagnostics.Gatherers;
using Foundation.Diagnostics.LogsGatherers;
using Foundation.Common.Users;

namespace Foundation.Diagnostics.AppDiagnostics {
    public sealed class AppDiagnosticsComponent : ICompositionComponent {
        public void Register(ICompositionRegistrar registrar) {
            // Fails fast on a null registrar before any registration is made.
            Check.NotNull(registrar, nameof(registrar));
            registrar.RegisterSingleton<IFileSystem, System.IO.Abstractions.FileSystem>();
            registrar.RegisterSingleton<IBuildEnvironment, BuildEnvironment>();
            registrar.RegisterSingleton<IUserAccountProvider, WmiUserAccountProvider>();
            // Two providers go into the IUserSidProvider collection, WMI first and registry
            // second; swapping these calls swaps the order in which they are appended.
            registrar.AppendToSingletonCollection<IUserSidProvider, WmiUserSidProvider>();
            registrar.AppendToSingletonCollection<IUserSidProvider, RegistryUserSidProvider>();
            registrar.RegisterSingleton<IUserPathCatalog, UserPathCatalog>();
            registrar.RegisterSingleton<IDiagnosticsPathCatalog, DiagnosticsPathCatalog>();
            registrar.RegisterSingleton<IDiagnosticsBackupFactory, DiagnosticsBackupFactory>();
            registrar.RegisterSingleton<IFileArchiveFactory, FileArchiveFactory>();
            // LogEnumerationProperties is registered against both ILogEnumerationProperties and
            // IDiagnosticToolEnumerationProperties in this single call.
            registrar.RegisterSingleton<ILogEnumerationProperties, IDiagnosticToolEnumerationProperties, LogEnumerationProperties>();
            registrar.RegisterSingleton<IAppLogFilesEnumerator, AppLogFilesEnumerator>();
            // Eleven IFilesGatherer implementations are appended from here through
            // WmiSubsystemGatherer. The prepender registration between them is a separate
            // singleton, not part of that collection.
            registrar.AppendToSingletonCollection<IFilesGatherer, ApplicationLogFilesGatherer>();
            registrar.RegisterSingleton<IApplicationLogFilesGathererCollectPrepender, ApplicationLogFilesGathererCollectPrependerDummy>();            
            registrar.AppendToSingletonCollection<IFilesGatherer, WinSatGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, EventLogFilesGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, NetworkAdaptersGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, AppBinaryGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, AntivirusSoftwareGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, SystemInfoGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, PowerCfgGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, UserInfoGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, NetFrameworkGatherer>();
            registrar.AppendToSingletonCollection<IFilesGatherer, WmiSubsystemGatherer>();
            // Comes after every IFilesGatherer append above, so a gatherer appended below this
            // line would be added after the catalog registration.
            registrar.RegisterPluginCatalog<IFilesGatherer>();
            registrar.RegisterSingleton<IAppDiagnosticsGatherer, AppDiagnosticsGatherer>();
            registrar.RegisterSingleton<IAppDiagnosticsService, AppDiagnosticsService>();
            registrar.RegisterSingleton<IDiagnosticToolLogFilesGatherer, DiagnosticToolLogFilesGatherer>();
            registrar.RegisterSingleton<IServiceProcessManager, ServiceProcessManager>();
        }
    }
}
