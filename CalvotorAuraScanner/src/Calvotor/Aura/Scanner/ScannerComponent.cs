/*
 * Wires the Aura scanner's services into the composition container. It first pulls in the base
 * scanner component, then registers system time and file-system services, path helpers, and the
 * on-access, on-demand and online scan types. Shared services such as settings, caches, result
 * handlers, the moderator and the on-access scan core are registered as singletons. Per-scan
 * workers like file scanner instances, rescanners and task infos are transient. Several
 * implementations are registered against two or three interfaces at once, so one class such as
 * ScanResultHandler serves both on-access and on-demand result handling.
 */
using System.IO.Abstractions;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.RansomwareScan;
using Calvotor.Aura.Scanner.OnAccessScan;
using Calvotor.Aura.Scanner.OnDemandScan;
using Calvotor.Aura.Scanner.OnlineScan;
using Calvotor.Scanner.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common.IO;
using Foundation.Common.Time;
using Foundation.Composition;

namespace Calvotor.Aura.Scanner;

public sealed class ScannerComponent
       : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar);

        // Fully qualified because, inside this namespace, the bare name ScannerComponent would
        // resolve to this class itself rather than to the base scanner component it includes.
        registrar.AddComponent<Calvotor.Scanner.ScannerComponent>();
        registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
        registrar.RegisterSingleton<IFileSystem, FileSystem>();
        registrar.RegisterSingleton<IFileSystemWatcherFactory, FileSystemWatcherFactory>();

        registrar.RegisterSingleton<ILongPathHelper, LongPathHelper>();
        registrar.RegisterSingleton<ILogicalPathResolver, LogicalPathResolver>();
        registrar.RegisterSingleton<ISymlinkResolver, OnAccessScanImpl.NoneSymlinkResolver>();

        // OnAccessScanImpl is mapped as a singleton to the state provider, control and ransomware
        // scanner events interfaces together.
        registrar.RegisterSingleton<IOnAccessScanStateProvider, IOnAccessScanControls, IRansomwareScannerEvents, OnAccessScanImpl>();

        registrar.RegisterTransient<IOnAccessFileScannerInstance, OnAccessFileScannerInstance>();
        // Open generic registration through typeof: a request for IThreadFreezeGuard of any T is
        // served by a transient ThreadFreezeGuard of that same T.
        registrar.RegisterTransient(typeof(IThreadFreezeGuard<>), typeof(ThreadFreezeGuard<>));
        registrar.RegisterSingleton<IOnAccessScanResultHandler, IOnDemandScanResultHandler, ScanResultHandler>();
        registrar.RegisterSingleton<IOnAccessScanSettings, OnAccessScanSettings>();

        registrar.RegisterTransient<IOnAccessDeferredFileScanner, OnAccessDeferredFileScanner>();
        registrar.RegisterTransient<IOnAccessImmediateFileScanner, OnAccessImmediateFileScanner>();
        registrar.RegisterTransient<IOnAccessRansomwareScanner, OnAccessRansomwareScanner>();
        registrar.RegisterTransient<IRansomwareScannerInstance, RansomwareScannerInstance>();
        registrar.RegisterTransient<IOnAccessFileRescanner, OnAccessFileRescanner>();
        registrar.RegisterSingleton<IOnAccessScanModerator, OnAccessScanModerator>();
        registrar.RegisterSingleton<IExecuteBlockListProvider, ExecuteBlockListProvider>();
        registrar.RegisterSingleton<IProcessTerminator, ProcessTerminator>();

        registrar.RegisterTransient<IOnDemandFileScannerInstance, OnDemandFileScannerInstance>();
        // Qualified with its namespace to name the Calvotor.Scanner.OnDemandScan interface
        // explicitly.
        registrar.RegisterTransient<Calvotor.Scanner.OnDemandScan.IOnDemandScanner, OnDemandScannerImpl>();
        registrar.RegisterTransient<IOnDemandScannerParameters, OnDemandScannerParameters>();
        registrar.RegisterSingleton<IOnDemandSettings, OnDemandSettings>();

        registrar.RegisterSingleton<IOnlineScanner, OnlineScanner>();
        registrar.RegisterSingleton<IOnlineScannerCache, OnlineScannerCache>();
        registrar.RegisterSingleton<IOnlineScannerSettings, OnlineScannerSettings>();
        registrar.RegisterSingleton<IOnlineScannerCacheStorage, OnlineScannerCacheStorage>();
        registrar.RegisterSingleton<IOnlineScannerCacheStoragePathProvider, OnlineScannerCacheStoragePathProvider>();
        // One proxy class answers both file and ransomware online scan requests.
        registrar.RegisterSingleton<IFileOnlineScannerProxy, IRansomwareOnlineScannerProxy, OnlineScannerProxy>();
        registrar.RegisterTransient<IOnlineScannerScanItemInfo, OnlineScannerScanItemInfo>();
        registrar.RegisterTransient<IOnlineScannerTaskInfo, OnlineScannerTaskInfo>();
    }
}
