/*
 * View model for a critical dialog: two async commands, each with its own
 * CustomDialogButtonParameters, plus a title, a tracking placement, a cancel-visibility flag and
 * IViewModel content. Its members match ICustomDialogViewModel one for one, but the two are
 * distinct interfaces, so an implementation of one does not satisfy the other.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface ICriticalDialogViewModel : IDialogViewModel
    {
        IAsyncPresentationCommand DefaultCommand { get; }

        IAsyncPresentationCommand CancelCommand { get; }

        CustomDialogButtonParameters DefaultCommandParameters { get; }

        CustomDialogButtonParameters CancelCommandParameters { get; }

        string Title { get; }

        TrackingKey Placement { get; }

        bool ShowCancel { get; }

        IViewModel Content { get; }
    }
}
