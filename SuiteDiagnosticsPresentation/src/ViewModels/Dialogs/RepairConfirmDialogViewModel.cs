/*
 * Asks for confirmation before a repair, with a two-line default prompt that callers may replace
 * through Text; OK closes the dialog with true and Cancel with false, and nothing here performs
 * the repair.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System;
using System.Windows.Input;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal sealed class RepairConfirmDialogViewModel : DialogViewModel, IRepairConfirmDialogViewModel
    {
        private readonly ICommand _cancelCommand;

        private readonly ICommand _okCommand;

        private string _text;

        public RepairConfirmDialogViewModel()
        {
            // Environment.NewLine splits the prompt onto two lines using the platform's line
            // ending, \r\n on Windows.
            _text = "This action will fix the following issues." + Environment.NewLine + "Do you want to continue?";

            _cancelCommand = new RelayCommand(OnCancelCommandExecute);

            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        public ICommand CancelCommand => _cancelCommand;

        public ICommand OkCommand => _okCommand;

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
            Close(true);
        }
    }
}
