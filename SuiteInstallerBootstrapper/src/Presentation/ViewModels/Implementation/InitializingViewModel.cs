using JetBrains.Annotations;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render the initializing state of the application.
/// </summary>
[UsedImplicitly]
internal sealed class InitializingViewModel : ViewModel, IInitializingViewModel
{
}
