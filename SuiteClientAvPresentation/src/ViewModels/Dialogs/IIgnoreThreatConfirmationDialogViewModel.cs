/*
 * Dialog view model with confirm and cancel commands, plus a settable ReportFalsePositive flag
 * that the dialog can bind two-way.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    public interface IIgnoreThreatConfirmationDialogViewModel : IDialogViewModel
    {
        IPresentationCommand ConfirmCommand { get; }

        IPresentationCommand CancelCommand { get; }

        bool ReportFalsePositive { get; set; }
    }
}
