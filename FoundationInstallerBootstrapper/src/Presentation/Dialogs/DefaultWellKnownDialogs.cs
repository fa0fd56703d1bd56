/*
 * Builds the installer's standard dialogs by taking text from resources, filling in the product's
 * display name, and passing it to the message dialog service with tracking keys and button labels.
 * The integrity warning and the generic error both show a dialog. The reboot-required and
 * reboot-failed calls show nothing.
 */
using System.Globalization;
using Foundation.Installer.Bootstrapper.Properties;
using Foundation.Installer.Common;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    internal sealed class DefaultWellKnownDialogs : IWellKnownDialogs
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProductInstance _productInstance;

        /// <summary>
        /// Both services are stored as given, with no null checks, and are read again on every
        /// dialog call.
        /// </summary>
        public DefaultWellKnownDialogs(IMessageDialogService messageDialogService, IProductInstance productInstance)
        {
            _messageDialogService = messageDialogService;
            _productInstance = productInstance;
        }

        public bool ShowIntegrityWarningDialog()
        {
            // The install goes on only when the user answers Yes.
            return _messageDialogService.ShowDialog(_productInstance.DisplayName,
                string.Format(CultureInfo.CurrentCulture, Resources.IntegrityWarningDialog_Message, _productInstance.DisplayName),
                (TrackingKey)"dlg_integrity",
                new CustomDialogButtonParameters(Resources.Dialog_Yes, (TrackingKey)"btn_ok"),
                new CustomDialogButtonParameters(Resources.Dialog_No, (TrackingKey)"btn_cancel"));
        }

        public bool ShowRebootRequiredDialog()
        {
            // Always declines the reboot.
            return false;
        }

        public void ShowRebootFailedDialog()
        {
        }

        public void ShowGenericErrorDialog(string message)
        {
            // With a single OK button the user has no choice to report, so ShowDialog's result is
            // discarded.
            _messageDialogService.ShowDialog(_productInstance.DisplayName, message, (TrackingKey)"dlg_error", new CustomDialogButtonParameters(Resources.Dialog_Ok, (TrackingKey)"btn_ok"));
        }
    }
}
