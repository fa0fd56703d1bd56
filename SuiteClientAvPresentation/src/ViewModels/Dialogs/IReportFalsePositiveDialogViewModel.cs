/*
 * Dialog view model with one asynchronous report command, synchronous cancel and privacy-policy
 * commands, and settable error-message and user-note strings for two-way binding.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    public interface IReportFalsePositiveDialogViewModel : IDialogViewModel
    {
        IAsyncPresentationCommand ReportCommand { get; }

        IPresentationCommand CancelCommand { get; }

        IPresentationCommand PrivacyPolicyCommand { get; }

        string ErrorMessage { get; set; }

        string UserNote { get; set; }
    }
}
