/*
 * View model for an ordinary custom dialog: default and cancel async commands, each with its own
 * button parameters, plus a title, a tracking placement, a cancel-visibility flag and body
 * content. It mirrors ICriticalDialogViewModel member for member, but stays a separate type.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface ICustomDialogViewModel : IDialogViewModel
    {
        IAsyncPresentationCommand DefaultCommand { get; }

        IAsyncPresentationCommand CancelCommand { get; }

        CustomDialogButtonParameters DefaultCommandParameters { get; }

        CustomDialogButtonParameters CancelCommandParameters { get; }

        string Title { get; }

        TrackingKey Placement { get; }

        bool ShowCancel { get; }

        /// <summary>
        /// Content is typed as IViewModel, so any view model can fill the dialog body.
        /// </summary>
        IViewModel Content { get; }
    }
}
