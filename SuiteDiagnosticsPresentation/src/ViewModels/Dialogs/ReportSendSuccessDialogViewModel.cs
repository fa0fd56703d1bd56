/*
 * Backs a dialog that shows a hash and offers copy and close commands. The constructor checks the
 * clipboard service and captures it in the copy command, which reads Hash only when run, so
 * whatever Hash holds at that moment is what gets copied.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Suite.Diagnostics.Presentation.Services;
using System.Windows.Input;

namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    internal class ReportSendSuccessDialogViewModel : DialogViewModel, IReportSendSuccessDialogViewModel
    {
        private string _hash;
        private readonly ICommand _copyHashToClipboardCommand;
        private readonly ICommand _closeCommand;

        public ReportSendSuccessDialogViewModel(IClipboardService clipboardService)
        {
            // Starts empty so copying before Hash is set passes an empty string rather than null.
            _hash = string.Empty;
            Check.NotNull(clipboardService, nameof(clipboardService));

            _copyHashToClipboardCommand = new RelayCommand(_ => clipboardService.SetText(Hash));
            // Closes with true; the copy command leaves the dialog open.
            _closeCommand = new RelayCommand(_ => Close(true));
        }

        public string Hash
        {
            get => _hash;
            set => _hash = value;
        }

        public ICommand CopyHashToClipboardCommand => _copyHashToClipboardCommand;

        public ICommand CloseCommand => _closeCommand;
    }
}
