/*
 * Wires the system-installation services into a composition registrar as singletons: the
 * system-changes executor, process stopping and running, and the MSI services for package
 * detection, uninstall, version, service state, watching and cache paths.
 */
using Foundation.Composition;
using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Msi;
using Foundation.SystemInstallation.Process;

namespace Foundation.SystemInstallation
{
    public class SystemInstallationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<ISystemChangesExecutor, SystemChangesExecutor>();

            // Process
            registrar.RegisterSingleton<IProcessStopper, ProcessStopper>();
            registrar.RegisterSingleton<IProcessRunner, ProcessRunner>();

            // MSI
            registrar.RegisterSingleton<IMsiPackageDetector, MsiPackageDetector>();
            registrar.RegisterSingleton<IMsiUninstaller, MsiUninstaller>();
            registrar.RegisterSingleton<IMsiPackageVersionResolver, MsiPackageVersionResolver>();
            registrar.RegisterSingleton<IMsiServiceStateProvider, MsiServiceStateProvider>();
            registrar.RegisterSingleton<IMsiWatcher, MsiWatcher>();
            // The two watcher drivers go into one collection for IMsiWatcherDriver instead of a
            // single registration, so both stay registered side by side; the trace-event driver is
            // appended before the polling driver.
            registrar.AppendToSingletonCollection<IMsiWatcherDriver, MsiWatcherTraceEventDriver>();
            registrar.AppendToSingletonCollection<IMsiWatcherDriver, MsiWatcherPollingDriver>();
            registrar.RegisterSingleton<IMsiPackageCachePathProvider, MsiPackageCachePathProvider>();
        }
    }
}
