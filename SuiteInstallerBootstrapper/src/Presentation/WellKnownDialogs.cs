#if DEBUG
#endif
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Presentation.Window;
using Foundation.Installer.Common;
using Suite.Installer.Bootstrapper.Properties.Aura;

namespace Suite.Installer.Bootstrapper.Presentation
{
    internal sealed class WellKnownDialogs : IWellKnownDialogs
    {
        private readonly IErrorResult _errorResult;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IMainWindowClosingPromptOverride _mainWindowClosingPromptOverride;
        private readonly IInstallMode _installMode;

        public WellKnownDialogs(IMessageDialogService messageDialogService,
            IMainWindowClosingPromptOverride mainWindowClosingPromptOverride,
            IInstallMode installMode,
            IErrorResult errorResult)
        {
            Check.NotNull(errorResult, nameof(errorResult));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(mainWindowClosingPromptOverride, nameof(mainWindowClosingPromptOverride));
            Check.NotNull(installMode, nameof(installMode));

            _messageDialogService = messageDialogService;
            _mainWindowClosingPromptOverride = mainWindowClosingPromptOverride;
            _installMode = installMode;
            _errorResult = errorResult;
        }

        public bool ShowIntegrityWarningDialog()
        {
            var result = _messageDialogService.ShowDialog(
                "DaldaTro",
                Resources.ProgressPage_FileCorruptedMessage,
                "dlg_integrity",
                new CustomDialogButtonParameters(Resources.Dialog_Yes, "btn_ok"),
                new CustomDialogButtonParameters(Resources.Dialog_No, "btn_cancel"));

            if (!result)
            {
                _mainWindowClosingPromptOverride.DisableClosingPrompt();
            }
            return result;
        }

        public bool ShowRebootRequiredDialog()
        {
            bool success = _errorResult.ErrorData?.ErrorCode == 0;
            bool major = _installMode.IsMajorUpgrade;
            bool install = _installMode.IsInstallMode;

            string message =
                major ? Resources.RebootOnUpgradeDialog_Message :
                install ? (success ? Resources.RebootOnInstallDialog_Message : Resources.RebootOnInstallFailedDialog_Message) :
                Resources.RebootOnUninstallDialog_Message;

            return _messageDialogService.ShowDialog(
                Resources.RebootDialog_Title,
                message,
                "dlg_reboot",
                new CustomDialogButtonParameters(Resources.Dialog_Restart, "btn_restart"),
                new CustomDialogButtonParameters(Resources.Dialog_Later, "btn_later"));
        }

        public void ShowRebootFailedDialog()
        {
            _messageDialogService.ShowDialog(
                "DaldaTro",
                Resources.RebootFailedDialog_Message,
                "dlg_reboot_failed",
                new CustomDialogButtonParameters(Resources.Dialog_Ok, "btn_ok"));
        }
    }
}
