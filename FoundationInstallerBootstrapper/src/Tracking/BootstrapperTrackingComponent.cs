/*
 * Registers the tracking services with the composition container. Singletons cover global
 * properties, file metadata, action tracking and event storage. Container-scope services start
 * installer event tracking, directory event consumption and package tracking.
 */
using Foundation.Annotations;
using Foundation.Common.IO;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Tracking;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class BootstrapperTrackingComponent: ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            registrar.RegisterSingleton<IGlobalPropertiesService, GlobalProperties>();
            registrar.AppendContainerScopeService<InstallerEventsTracker>();
            registrar.RegisterSingleton<IFileInfoProvider, FileInfoProvider>();
            registrar.RegisterSingleton<IFileMetadataProvider, FileMetadataProvider>();
            registrar.RegisterSingleton<IInstallerActionTracker, InstallerActionTracker>();

            registrar.RegisterSingleton<IDirectoryEventsStorageOptions, DefaultDirectoryEventsStorageOptions>();

            registrar.RegisterSingleton<IDirectoryEventsConsumer, DirectoryEventsStorage>();

            // The facade is registered by its concrete type because DirectoryEventsConsumerService
            // takes it directly. The facade in turn subscribes to the IDirectoryEventsConsumer
            // registered above.
            registrar.RegisterSingleton<DirectoryEventsConsumerFacade>();
            registrar.AppendContainerScopeService<DirectoryEventsConsumerService>();

            registrar.RegisterSingleton<IEnvironmentInfoProvider, EnvironmentInfoProvider>();
            registrar.AppendContainerScopeService<PackageTracker>();
        }
    }
}
