using Foundation.Installer.Bootstrapper.Properties;
using Foundation.Installer.Common;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    internal sealed class DefaultWellKnownDialogs : IWellKnownDialogs
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProductInstance _productInstance;

        public DefaultWellKnownDialogs(IMessageDialogService messageDialogService, IProductInstance productInstance)
        {
            _messageDialogService = messageDialogService;
            _productInstance = productInstance;
        }

        public bool ShowIntegrityWarningDialog()
        {
            // Always continues the install despite a failed integrity check.
            return true;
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
            _messageDialogService.ShowDialog(_productInstance.DisplayName, message, (TrackingKey)"dlg_error", new CustomDialogButtonParameters(Resources.Dialog_Ok, (TrackingKey)"btn_ok"));
        }
    }
}
