/*
 * Backs an information dialog that carries no state beyond its single OK command, which closes the
 * dialog with result true.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Windows.Input;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class InfoDialogViewModel : DialogViewModel, IInfoDialogViewModel
    {
        private readonly ICommand _okCommand;

        public InfoDialogViewModel()
        {
            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        public ICommand OkCommand => _okCommand;

        private void OnOkCommandExecute(object e)
        {
            // The command parameter is ignored.
            Close(true);
        }
    }
}
