/*
 * Exposes an update's state and details, flags for progress, available update and visibility, and
 * a command to install it, as a view model.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Update;
using System.Runtime.CompilerServices;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Update
{
    public interface IUpdateViewModel : IViewModel
    {
        UpdateState State { get; }
        UpdateDetails Details { get; }

        bool IsInProgress { get; }
        bool IsUpdateExists { get; }

        bool IsVisible { get; }
        IPresentationCommand InstallCommand { get; }
    }
}
