/*
 * Holds the message for a notification dialog; like the error dialog, its only action, OK, closes
 * it with result true.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Windows.Input;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal sealed class NotifyDialogViewModel : DialogViewModel, INotifyDialogViewModel
    {
        private readonly ICommand _okCommand;

        private string _text;

        public NotifyDialogViewModel()
        {
            _text = string.Empty;

            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        public ICommand OkCommand => _okCommand;

        public string Text
        {
            get => _text;
            // Assigned directly, without raising a change notification from this class.
            set => _text = value;
        }

        private void OnOkCommandExecute(object e)
        {
            Close(true);
        }
    }
}
