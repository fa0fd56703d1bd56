/*
 * Hooks the installer's Finished and Error stages to one handler, HandleFinished, once the
 * container scope initializes. Both registrations are released when the scope is disposed. The
 * service keeps the dialog, apply-result, main-window, UI-thread, logging and reboot services it
 * is constructed with.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Foundation.Common;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed partial class RebootPromptService : IContainerScopeService
    {
        private readonly IWellKnownDialogs _wellKnownDialogs;
        private readonly IInstallerStageActions _installerStageActions;
        private readonly IApplyResult _applyResult;
        private readonly IMainWindowControls _mainWindowControls;
        private readonly IUIThreadScheduler _uiThreadScheduler;
        private readonly ILogger _logger;
        private readonly IRebootService _rebootService;
        private readonly DisposableBag _disposableBag;

        public RebootPromptService(IWellKnownDialogs wellKnownDialogs, IInstallerStageActions installerStageActions,
            IApplyResult applyResult, IMainWindowControls mainWindowControls, IUIThreadScheduler uiThreadScheduler, ILogger logger, IRebootService rebootService)
        {
            Check.NotNull(wellKnownDialogs, nameof(wellKnownDialogs));
            Check.NotNull(installerStageActions, nameof(installerStageActions));
            Check.NotNull(applyResult, nameof(applyResult));
            Check.NotNull(uiThreadScheduler, nameof(uiThreadScheduler));
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(rebootService, nameof(rebootService));

            _wellKnownDialogs = wellKnownDialogs;
            _installerStageActions = installerStageActions;
            _applyResult = applyResult;
            _mainWindowControls = mainWindowControls;
            _uiThreadScheduler = uiThreadScheduler;
            _logger = logger;
            _rebootService = rebootService;

            // Collects the registration handles so that a single Dispose call removes them all.
            _disposableBag = new DisposableBag(1);
        }

        public void Initialize()
        {
            // Both stages route to HandleFinished, so a normal end and an error end go down the
            // same path.
            _disposableBag.Add(_installerStageActions.RegisterAction(InstallerStage.Finished, HandleFinished));
            _disposableBag.Add(_installerStageActions.RegisterAction(InstallerStage.Error, HandleFinished));
        }

        public void Dispose()
        {
            // Disposing the bag releases the Finished and Error registrations added in Initialize;
            // if Initialize never ran, the bag is empty.
            _disposableBag.Dispose();
        }
    }
}
