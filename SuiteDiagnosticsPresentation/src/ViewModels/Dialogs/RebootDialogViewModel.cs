/*
 * Asks the user whether to reboot now, with a default question that callers may replace through
 * Text; Later closes the dialog with false, while Reboot requests a reboot through ShutdownHelper
 * and then closes with true.
 */
using System.Windows.Input;
using Foundation.Common.Power;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal sealed class RebootDialogViewModel : DialogViewModel, IRebootDialogViewModel
    {
        private readonly ICommand _cancelCommand;

        private readonly ICommand _okCommand;

        private string _text;

        public RebootDialogViewModel()
        {
            _text = "Reboot has been required. Do you want to do it now?";

            _cancelCommand = new RelayCommand(OnCancelCommandExecute);

            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        /// <summary>
        /// The Later button is bound to the cancel handler; only the public names differ from the
        /// fields.
        /// </summary>
        public ICommand LaterCommand => _cancelCommand;

        public ICommand RebootCommand => _okCommand;

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        private void OnCancelCommandExecute(object e)
        {
            Close(false);
        }

        private void OnOkCommandExecute(object e)
        {
            ShutdownHelper.Reboot(true);

            Close(true);
        }
    }
}
