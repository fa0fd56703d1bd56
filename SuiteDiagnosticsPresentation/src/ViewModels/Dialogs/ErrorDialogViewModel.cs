/*
 * Holds the message text for an error dialog whose only action, OK, closes it with result true.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Windows.Input;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class ErrorDialogViewModel : DialogViewModel, IErrorDialogViewModel
    {
        private readonly ICommand _okCommand;

        private string _text;

        public ErrorDialogViewModel()
        {
            _text = string.Empty;

            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        public ICommand OkCommand => _okCommand;

        public string Text
        {
            get => _text;
            // A plain assignment that raises no property-change notification from this class.
            set => _text = value;
        }

        private void OnOkCommandExecute(object e)
        {
            Close(true);
        }
    }
}
