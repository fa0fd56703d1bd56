/*
 * Registers the installer's tracking services as singletons: web discovery, tracking domains, the
 * install-mode condition, the file-system, web and logging event trackers, the log file path
 * provider, and the directory events storage with its options. DirectoryEventsStorage is
 * registered only as IDirectoryEventsConsumer, so it is resolved through that interface.
 */
using Foundation.Composition;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using Foundation.Installer.Common.ServiceDiscovery;
using Foundation.ServiceDiscovery;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Composition component that registers common tracking dependencies.
    /// </summary>
    /// <seealso cref="ICompositionComponent" />
    public sealed class CommonTrackingComponent : ICompositionComponent
    {
        #region Implementation of ICompositionComponent

        /// <summary>
        /// Registers the specified registrar.
        /// </summary>
        /// <param name="registrar">The registrar.</param>
        public void Register([NotNull] ICompositionRegistrar registrar)
        {
            // A null registrar fails before anything is registered.
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IWebDiscoveryService, WebDiscoveryService>();
            registrar.RegisterSingleton<ITrackingDomainsProvider, TrackingDomainsProvider>();
            // Registered by its concrete type, so it is resolved as InstallModeCondition itself.
            registrar.RegisterSingleton<InstallModeCondition>();
            registrar.RegisterSingleton<IFileSystemEventTracker, FileSystemEventTracker>();
            registrar.RegisterSingleton<IWebEventTracker, WebEventTracker>();
            registrar.RegisterSingleton<ILogFilePathProvider, LogFilePathProvider>();
            registrar.RegisterSingleton<ILoggingEventTracker, LoggingEventTracker>();
            // These default options point the storage below at a rep_events folder under the temp
            // path with watching on, so the storage creates that folder and raises events for new
            // files.
            registrar.RegisterSingleton<IDirectoryEventsStorageOptions, DefaultDirectoryEventsStorageOptions>();
            registrar.RegisterSingleton<IDirectoryEventsConsumer, DirectoryEventsStorage>();
        }

        #endregion
    }
}
