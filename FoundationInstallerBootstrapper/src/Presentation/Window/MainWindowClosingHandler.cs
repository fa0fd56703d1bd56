/*
 * Decides whether a request to close the main window goes ahead, based on the installer stage.
 * While cancelling, it repeats the cancel, keeps the window open and asks AutoCloseService to
 * close once the stage is Finished; while rebooting or finished, it lets the window close. In
 * every other stage it asks the user to confirm unless DisableClosingPrompt was called, and a
 * confirmed close during Processing cancels the installation and defers the close the same way.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Properties;
using Foundation.Installer.Common;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.Window;

namespace Foundation.Installer.Bootstrapper.Presentation.Window
{
    internal sealed class MainWindowClosingHandler : IMainWindowClosingHandler, IMainWindowClosingPromptOverride
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IInstallationProgress _installationProgress;
        private readonly IInstallerStateInfo _installerStateInfo;
        private readonly AutoCloseService _autoCloseService;
        private readonly IProductInstance _productInstance;
        private readonly IPlanInfo _planInfo;

        /// <summary>
        /// Once set it stays set, so every later close in a prompting stage acts as if the user
        /// answered yes.
        /// </summary>
        private bool _skipPrompt;

#region ctor

        public MainWindowClosingHandler(
            IMessageDialogService messageDialogService,
            IInstallationProgress installationProgress,
            IInstallerStateInfo installerStateInfo,
            AutoCloseService autoCloseService,
            IProductInstance productInstance,
            IPlanInfo planInfo)
        {
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(installationProgress, nameof(installationProgress));
            Check.NotNull(installerStateInfo, nameof(installerStateInfo));
            Check.NotNull(autoCloseService, nameof(autoCloseService));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(planInfo, nameof(planInfo));

            _messageDialogService = messageDialogService;
            _installationProgress = installationProgress;
            _installerStateInfo = installerStateInfo;
            _autoCloseService = autoCloseService;
            _productInstance = productInstance;
            _planInfo = planInfo;
        }

#endregion // ctor

        public void HandleClosing(CancelEventArgs cancelEventArgs)
        {
            switch (_installerStateInfo.State)
            {
                // A setup being cancelled is cancelled again and the window stays open. It closes
                // once the stage reaches Finished.
                case InstallerStage.Cancelling:
                {
                    _installationProgress.Cancel();
                    cancelEventArgs.Cancel = true;
                    _autoCloseService.RequestCloseOnFinish();
                    break;
                }
                // No action is taken, so the window closes normally.
                case InstallerStage.Rebooting:
                case InstallerStage.Finished:
                {
                    break;
                }
                default:
                {
                    // Uninstall plans get the uninstall title and text; every other plan action
                    // uses the install wording, with the product display name filling the text's
                    // placeholder.
                    var isUninstallAction = _planInfo.Action == PlanAction.Uninstall;
                    if (!_skipPrompt &&
                        !_messageDialogService.ShowDialog(
                            isUninstallAction ? Resources.Closing_Uninstall_Title : Resources.Closing_Install_Title,
                            string.Format(
                                CultureInfo.CurrentCulture,
                                isUninstallAction ? Resources.Closing_Uninstall_Text : Resources.Closing_Install_Text,
                                _productInstance.DisplayName),
                            "dlg_close",
                            new CustomDialogButtonParameters(Resources.Dialog_Yes, "btn_ok"),
                            new CustomDialogButtonParameters(Resources.Dialog_No, "btn_cancel")))
                    {
                        // A false result from the dialog keeps the window open and cancels
                        // nothing.
                        cancelEventArgs.Cancel = true;
                    }
                    else if (_installerStateInfo.State == InstallerStage.Processing)
                    {
                        _installationProgress.Cancel();
                        // The window stays up while cancellation runs; AutoCloseService closes it
                        // when the stage reaches Finished.
                        cancelEventArgs.Cancel = true;
                        _autoCloseService.RequestCloseOnFinish();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Affects every later HandleClosing call on this instance and cannot be undone.
        /// </summary>
        public void DisableClosingPrompt()
        {
            _skipPrompt = true;
        }
    }
}
