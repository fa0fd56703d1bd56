/*
 * Wraps the directory event consumer: it relays the consumer's EventCreated notifications to
 * actions added through AddConsumeAction and passes ConsumeAll straight through. On construction
 * it writes the events folder path and a fresh crash-report request path into the user's product
 * registry key. Dispose deletes the folder, removes both values and cleans up the key. Any failure
 * in these steps is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Foundation.Annotations;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Tracking;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class DirectoryEventsConsumerFacade: IDisposable
    {
        private readonly IDirectoryEventsConsumer _directoryEventsConsumer;
        private readonly IDirectoryEventsStorageOptions _eventsStorageOptions;
        private readonly ILogger _logger;
        private readonly IRegistryKeyCatalog _registryKeyCatalog;
        /// <summary>
        /// Holds the subscribers added through AddConsumeAction. It is raised only from
        /// HandleEventCreated, so it goes silent once Dispose detaches from the consumer.
        /// </summary>
        private event Action<EventCreatedEventArgs> EventCreated;

        public DirectoryEventsConsumerFacade(
            IDirectoryEventsConsumer directoryEventsConsumer, IDirectoryEventsStorageOptions eventsStorageOptions, 
            ILogger logger, IRegistryKeyCatalog registryKeyCatalog)
        {
            Check.NotNull(directoryEventsConsumer, nameof(directoryEventsConsumer));
            Check.NotNull(eventsStorageOptions, nameof(eventsStorageOptions));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(registryKeyCatalog, nameof(registryKeyCatalog));

            _directoryEventsConsumer = directoryEventsConsumer;
            _eventsStorageOptions = eventsStorageOptions;
            _logger = logger;
            _registryKeyCatalog = registryKeyCatalog;

            _directoryEventsConsumer.EventCreated += HandleEventCreated;

            // Only the path is generated and written to the registry; Path.GetRandomFileName does
            // not create the file.
            var crashReportSendRequestFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            HandleErrors(() =>
            {
                using var uninstallRegistryKey = _registryKeyCatalog.OpenUserSoftwareProductKey();

                // When OpenUserSoftwareProductKey returns null, the null-conditional calls skip
                // both writes instead of throwing.
                uninstallRegistryKey?.SetValue("EVENTS_PATH", _eventsStorageOptions.EventsPath);
                uninstallRegistryKey?.SetValue("SENDCRASHREPORTREQUEST_PATH", crashReportSendRequestFilePath);
            });
        }

        public void AddConsumeAction(Action<EventCreatedEventArgs> onEventCreated)
        {
            EventCreated += onEventCreated;
        }

        public void RemoveConsumeAction(Action<EventCreatedEventArgs> onEventCreated)
        {
            EventCreated -= onEventCreated;
        }

        public void ConsumeAll(Action<string, IReadOnlyDictionary<string, object>> consumer)
        {
            Check.NotNull(consumer, nameof(consumer));

            _directoryEventsConsumer.ConsumeAll(consumer);
        }

        public void Dispose()
        {
            _directoryEventsConsumer.EventCreated -= HandleEventCreated;

            // Each cleanup step runs in its own HandleErrors block. A failure deleting the folder
            // therefore does not stop the registry values from being removed.
            HandleErrors(() =>
            {
                Directory.Delete(_eventsStorageOptions.EventsPath, true);
            });

            HandleErrors(() =>
            {
                using var uninstallRegistryKey = _registryKeyCatalog.OpenUserSoftwareProductKey();

                uninstallRegistryKey?.DeleteValue("EVENTS_PATH", false);
                uninstallRegistryKey?.DeleteValue("SENDCRASHREPORTREQUEST_PATH", false);

                _registryKeyCatalog.CleanupUserSoftwareProductKey(false);

                _logger.Log("Cleaned up registry entries for events storage.");
            });
        }

        /// <summary>
        /// Catches and logs every exception from the action, so neither the constructor nor Dispose
        /// fails on file system or registry errors.
        /// </summary>
        private void HandleErrors(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                _logger.Log("Error: {0}", e);
            }
        }

        /// <summary>
        /// Drops the sender and forwards only the args to the facade's own subscribers.
        /// </summary>
        private void HandleEventCreated(object sender, EventCreatedEventArgs args)
        {
            EventCreated?.Invoke(args);
        }
    }
}
