/*
 * Backs a shutdown dialog with a settable message and two commands that both close it, cancel with
 * false and close with true, so whoever shows it can tell which one the user chose.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Windows.Input;

namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class ShutdownDialogViewModel : DialogViewModel, IShutdownDialogViewModel
    {
        private readonly ICommand _cancelCommand;
        private readonly ICommand _closeCommand;
        private string _text1;


        public ShutdownDialogViewModel()
        {
            // Default message, shown until Text is assigned.
            _text1 = "PROZESS-PROBLEM";

            _cancelCommand = new RelayCommand(OnCancel);
            _closeCommand = new RelayCommand(OnClose);
        }

        public ICommand CancelCommand => _cancelCommand;

        public ICommand CloseCommand => _closeCommand;

        public string Text
        {
            get => _text1;
            set => _text1 = value;
        }

        /// <summary>
        /// The command parameter is ignored; only the close result differs from OnClose.
        /// </summary>
        private void OnCancel(object e)
        {
            Close(false);
        }

        private void OnClose(object e)
        {
            Close(true);
        }
    }
}
