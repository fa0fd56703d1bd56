/*
 * Backs the installation-finished screen, whose single Done command starts the installed product
 * and then closes the main window.
 */
using Suite.Installer.Bootstrapper.Services;

using JetBrains.Annotations;
using Foundation.Sdk.Presentation.Window;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render the application's installation finished.
/// </summary>
[UsedImplicitly]
internal sealed class InstallationFinishedViewModel : ViewModel, IInstallationFinishedViewModel
{
    private readonly IMainWindowControls _mainWindowControls;

    private readonly IProductLauncher _productLauncher;

    public InstallationFinishedViewModel(
        IMainWindowControls mainWindowControls,
        IProductLauncher productLauncher)
    {
        _mainWindowControls = mainWindowControls;
        _productLauncher = productLauncher;

        DoneCommand = new DelegateCommand(DoneExecuted);
    }

    #region Implementation of IInstallationFinishedViewModel

    public IPresentationCommand DoneCommand { get; }

    /// <summary>
    /// Unlike the finished screen, which shuts down with an apply status, this handler only closes
    /// the main window. The launch comes first, so it is requested before the window goes away.
    /// </summary>
    private void DoneExecuted()
    {
        _productLauncher.Launch();

        _mainWindowControls.Close();
    }

    #endregion
}
