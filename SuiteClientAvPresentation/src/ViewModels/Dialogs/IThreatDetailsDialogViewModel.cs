/*
 * Read-only dialog view model describing one threat: title, type, location and description text,
 * two bool flags for virus and severity, and OK and learn-more commands. The view cannot set any
 * of these.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    public interface IThreatDetailsDialogViewModel : IDialogViewModel
    {
        string Title { get; }

        string Type { get; }

        bool IsVirus { get; }

        bool IsSevere { get; }

        string Location { get; }

        string Description { get; }

        IPresentationCommand OkCommand { get; }

        IPresentationCommand LearnMoreCommand { get; }
    }
}
