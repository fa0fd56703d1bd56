/*
 * Forwards each directory event to the installer action tracker as it arrives. At the Finished or
 * Error stage it stops live forwarding and drains the stored events through ConsumeAll. Nothing is
 * forwarded until Initialize runs. Dispose removes the live handler and the stage registration.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Common.Tracking;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class DirectoryEventsConsumerService: IContainerScopeService
    {
        private readonly DirectoryEventsConsumerFacade _directoryEventsConsumer;
        private readonly ILogger _logger;
        private readonly IInstallerActionTracker _actionTracker;
        private readonly IInstallerStageActions _installerStageActions;

        private readonly DisposableBag _disposableBag;

        public DirectoryEventsConsumerService(
            DirectoryEventsConsumerFacade directoryEventsConsumer, ILogger logger,
            IInstallerActionTracker actionTracker, IInstallerStageActions installerStageActions)
        {
            Check.NotNull(directoryEventsConsumer, nameof(directoryEventsConsumer));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(actionTracker, nameof(actionTracker));
            Check.NotNull(installerStageActions, nameof(installerStageActions));

            _directoryEventsConsumer = directoryEventsConsumer;
            _logger = logger;
            _actionTracker = actionTracker;
            _installerStageActions = installerStageActions;

            // The bag, sized for one item, keeps the registration returned in Initialize so that
            // Dispose can release it.
            _disposableBag = new DisposableBag(1);
        }

        public void Initialize()
        {
            _directoryEventsConsumer.AddConsumeAction(HandleEventCreated);

            _disposableBag.Add(_installerStageActions.RegisterAction(OnFinished, InstallerStage.Finished,
                InstallerStage.Error));
        }

        public void Dispose()
        {
            _directoryEventsConsumer.RemoveConsumeAction(HandleEventCreated);

            _disposableBag.Dispose();
        }

        /// <summary>
        /// Each live event becomes an installer_event whose action entry is the event name.
        /// </summary>
        private void HandleEventCreated(EventCreatedEventArgs e)
        {
            _logger.Log("Consuming event: " + e.Name);
            _actionTracker.TrackAction(e.Name, e.Payload);
        }

        private void OnFinished(object data)
        {
            // The live handler is detached before draining. After that, events stop being
            // forwarded one at a time, and ConsumeAll hands the stored ones to TrackAction.
            _directoryEventsConsumer.RemoveConsumeAction(HandleEventCreated);
            // TrackAction matches the consumer delegate (event name plus payload). It rejects an
            // empty name and a null payload through its checks.
            _directoryEventsConsumer.ConsumeAll(_actionTracker.TrackAction);
        }
    }
}
