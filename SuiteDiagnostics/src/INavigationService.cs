/*
 * Declares the contracts for moving between screens and for the view models behind each screen and
 * dialog, with no implementation. Navigation picks its target by type alone. The main view model
 * exposes the current content and a separate dialog slot. Each screen or dialog contract is a set
 * of ICommand properties plus a few values, so bindings invoke actions through commands rather
 * than calling methods.
 */
using Foundation.Sdk.Presentation.ViewModels;
using System.Windows.Input;

namespace Suite.Diagnostics
{
    public interface INavigationService
    {
        /// <summary>
        /// The target is given only as a type argument and no instance is passed, so the
        /// implementation decides how the view model is created or found.
        /// </summary>
        void Navigate<TViewModel>()
            where TViewModel : class, IViewModel;
        /// <summary>
        /// Takes no target, so which screen it returns to is decided entirely by the
        /// implementation.
        /// </summary>
        void NavigateBack();
    }
}

namespace Suite.Diagnostics.Presentation.ViewModels
{
    public interface ICleanupInstallationViewModel : IViewModel
    {
        ICommand BackCommand { get; }

        ICommand CleanupCommand { get; }
    }

    public interface IDashboardViewModel : IViewModel
    {
        ICommand BackCommand { get; }

        ICommand StartDiagnosticSessionCommand { get; }

        ICommand EndDiagnosticSessionCommand { get; }

        ICommand CollectDiagnosticCommand { get; }

        ICommand LearnMoreCommand { get; }

        bool IsSessionActive { get; }
    }

    public interface IMainViewModel : IViewModel
    {
        /// <summary>
        /// Content and Dialog are separate, get-only IViewModel properties, so a dialog can be held
        /// beside the current screen while only implementations change either one.
        /// </summary>
        IViewModel Content { get; }

        IViewModel Dialog { get; }

        ICommand OpenRepair { get; }
    }

    public interface IRepairViewModel : IViewModel
    {
        ICommand BackCommand { get; }

        ICommand FixServicesPipeTimeoutCommand { get; }

        ICommand FixRebootRequiredCommand { get; }

        ICommand FixOnlineSecurityCommand { get; }
    }

    public interface ISendOrSaveViewModel : IViewModel
    {
        ICommand SendReportCommand { get; }

        ICommand SaveReportCommand { get; }

        ICommand BackCommand { get; }

        ICommand LearnMoreCommand { get; }

        /// <summary>
        /// Exposed apart from LearnMoreCommand, so a binding can hide that action while the command
        /// itself still exists.
        /// </summary>
        bool ShowLearnMore { get; }
    }

    public interface IWizardMainViewModel : IViewModel
    {
        ICommand SetupIssuesCommand { get; }

        ICommand AutoScanIssuesCommand { get; }

        ICommand OtherIssuesCommand { get; }
    }
}

namespace Suite.Diagnostics.Presentation.ViewModels.Dialogs
{
    using Foundation.Sdk.Presentation.ViewModels.Dialogs;

    public interface IDescriptionDialogViewModel : IDialogViewModel
    {
        string Description { get; set; }

        ICommand SendCommand { get; }

        ICommand CancelCommand { get; }
    }

    public interface IErrorDialogViewModel : IDialogViewModel
    {
        string Text { get; set; }

        ICommand OkCommand { get; }
    }

    public interface IInfoDialogViewModel : IDialogViewModel
    {
        ICommand OkCommand { get; }
    }

    public interface INotifyDialogViewModel : IDialogViewModel
    {
        ICommand OkCommand { get; }

        string Text { get; set; }
    }

    public interface IRebootDialogViewModel : IDialogViewModel
    {
        ICommand LaterCommand { get; }

        ICommand RebootCommand { get; }

        string Text { get; set; }
    }

    public interface IRepairConfirmDialogViewModel : IDialogViewModel
    {
        ICommand CancelCommand { get; }

        ICommand OkCommand { get; }

        string Text { get; set; }
    }

    public interface IReportSaveSuccessDialogViewModel : IDialogViewModel
    {
        string FilePath { get; set; }

        ICommand OpenFileCommand { get; }

        ICommand OkCommand { get; }
    }

    public interface IReportSendSuccessDialogViewModel : IDialogViewModel
    {
        string Hash { get; set; }

        ICommand CopyHashToClipboardCommand { get; }

        ICommand CloseCommand { get; }
    }

    public interface IShutdownDialogViewModel : IDialogViewModel
    {
        ICommand CancelCommand { get; }

        ICommand CloseCommand { get; }

        string Text { get; set; }
    }
}
