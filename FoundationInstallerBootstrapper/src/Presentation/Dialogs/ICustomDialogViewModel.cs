using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

/// <summary>
/// A dialog around a content view model, with a default and an optional cancel button.
/// </summary>
public interface ICustomDialogViewModel : IDialogViewModel
{
    IViewModel Content { get; }

    IPresentationCommand DefaultCommand { get; }

    IPresentationCommand CancelCommand { get; }

    CustomDialogButtonParameters DefaultCommandParameters { get; }

    CustomDialogButtonParameters CancelCommandParameters { get; }

    string Title { get; }

    TrackingKey Placement { get; }

    bool ShowCancel { get; }
}
