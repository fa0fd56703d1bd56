/*
 * Backs a dialog that collects a free-text description: the Send command stays disabled until
 * Description is non-empty, and Send or Cancel closes the dialog with result true or false
 * respectively.
 */
using System.Windows.Input;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class DescriptionDialogViewModel : DialogViewModel, IDescriptionDialogViewModel
    {
        private readonly RelayCommand _sendCommand;

        private string _description;

        private readonly ICommand _cancelCommand;

        public DescriptionDialogViewModel()
        {
            _description = string.Empty;

            _sendCommand = new RelayCommand(OnSendCommandExecute, OnSendCommandCanExecute);

            _cancelCommand = new RelayCommand(OnCancelCommandExecute);
        }

        public string Description
        {
            get => _description;
            set
            {
                SetProperty(ref _description, value);

                // Re-evaluate Send after every change, so clearing the text disables it again and
                // typing the first character enables it.
                _sendCommand.UpdateCanExecute();
            }
        }

        public ICommand SendCommand => _sendCommand;

        public ICommand CancelCommand => _cancelCommand;

        private void OnSendCommandExecute(object e)
        {
            Close(true);
        }

        private bool OnSendCommandCanExecute()
        {
            // Null and empty both count as missing; whitespace such as a single space passes.
            return !string.IsNullOrEmpty(Description);
        }

        private void OnCancelCommandExecute(object e)
        {
            Close(false);
        }
    }
}
