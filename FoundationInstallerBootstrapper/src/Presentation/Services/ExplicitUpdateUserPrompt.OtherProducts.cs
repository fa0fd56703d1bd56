using System.Globalization;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Installer.Bootstrapper.Properties;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Display = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display;

namespace Foundation.Installer.Bootstrapper.Presentation.Services
{
    internal sealed partial class ExplicitUpdateUserPrompt
    {
        /// <summary>
        /// An update started with the full UI while the installed product is registered asks the
        /// user first, since it closes the product's applications; a refusal closes the installer
        /// without the closing prompt.
        /// </summary>
        private bool CheckOtherProductsInstalled(object data)
        {
            if (_bootstrapperCommand.Display != Display.Full || !IsProductInstalled(_productInstance.CanonicalName))
            {
                return true;
            }

            bool approved = _mainThreadScheduler.Invoke(() => _messageDialogService.ShowDialog(
                _productInstance.DisplayName,
                string.Format(CultureInfo.CurrentCulture, Resources.UpdateWarningDialog_Message, _productInstance.DisplayName),
                (TrackingKey)"dlg_update",
                new CustomDialogButtonParameters(Resources.Dialog_Yes, (TrackingKey)"btn_ok"),
                new CustomDialogButtonParameters(Resources.Dialog_No, (TrackingKey)"btn_cancel")));
            _logger.Log("Update warning answered: {0}", approved);

            if (!approved)
            {
                _mainWindowClosingPromptOverride.DisableClosingPrompt();
                _mainWindowControls.Close();
            }

            return approved;
        }
    }
}
