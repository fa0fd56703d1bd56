/*
 * Confirms a saved report: OpenFile starts Explorer with FilePath selected on a worker thread, and
 * OK closes the dialog with result true.
 */
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Diagnostics;
namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class ReportSaveSuccessDialogViewModel : DialogViewModel, IReportSaveSuccessDialogViewModel
    {
        private string _filePath;

        private readonly ICommand _openFileCommand;

        private readonly ICommand _okCommand;

        public ReportSaveSuccessDialogViewModel()
        {
            _filePath = string.Empty;

            _openFileCommand = new RelayCommand(OnOpenFileCommandExecute);

            _okCommand = new RelayCommand(OnOkCommandExecute);
        }

        public string FilePath
        {
            get => _filePath;
            set => _filePath = value;
        }

        public ICommand OpenFileCommand => _openFileCommand;
        public ICommand OkCommand => _okCommand;

        private async Task OpenFileAsync()
        {
            // Task.Run keeps process start-up off the calling thread; ConfigureAwait(false) is
            // harmless because nothing follows the await.
            await Task.Run(OpenFileCommandHandler).ConfigureAwait(false);
        }

        private Task OnOpenFileCommandExecute(object e)
        {
            return OpenFileAsync();
        }

        private void OnOkCommandExecute(object e)
        {
            Close(true);
        }

        private void OpenFileCommandHandler()
        {
            // With FilePath C:\r\a b.txt the argument is /select,"C:\r\a b.txt"; the quotes keep a
            // path with spaces whole. Dispose frees only the handle, not Explorer.
            Process.Start("explorer", "/select,\"" + FilePath + "\"").Dispose();
        }
    }
}
