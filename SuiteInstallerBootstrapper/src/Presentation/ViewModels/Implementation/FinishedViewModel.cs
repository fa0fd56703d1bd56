/*
 * Presents the success screen. The constructor picks a title and subtitle once, from the plan
 * action and whether a restart is pending, and the Done command finishes the run. On Done the
 * product is started unless the plan was an uninstall, and only then is the application shut down
 * with the apply status. The dependencies are kept in fields for that later call.
 */
using Aura = Suite.Installer.Bootstrapper.Properties.Aura;
using ApplyRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart;
using Suite.Installer.Bootstrapper.Services;
using System;
using JetBrains.Annotations;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Installer.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render the finished state of the application
/// after a successful installation of a product.
/// </summary>
[UsedImplicitly]
internal sealed class FinishedViewModel : ViewModel,IFinishedViewModel
{
    private readonly IApplicationControls _applicationControls; // The application controls.
    private readonly IApplyResult _applyResult; // The apply result.
    private readonly IPlanInfo _planInfo; // The plan information.
    private readonly IProductLauncher _productLauncher; // The product launcher.

    public FinishedViewModel(IApplicationControls applicationControls, IApplyResult applyResult, IPlanInfo planInfo, IProductLauncher productLauncher)
    {
        _applicationControls = applicationControls;
        _applyResult = applyResult;
        _planInfo = planInfo;
        _productLauncher = productLauncher;

        // Uninstall is checked before the restart flag, so an uninstall that needs a reboot still
        // shows the uninstall text.
        if (planInfo.Action == PlanAction.Uninstall)
        {
            Title = Aura.Resources.FinishedView_UninstallSuccess_Title;
            Subtitle = Aura.Resources.FinishedView_UninstallSuccess_Description;
        }
        else if (applyResult.RebootRequired != ApplyRestart.None)
        {
            Title = Aura.Resources.FinishedView_NeedsReboot_Title;
            Subtitle = Aura.Resources.FinishedView_NeedsReboot_Description;
        }
        else
        {
            Title = Aura.Resources.InstallSuccessPage_Success;
            Subtitle = string.Empty;
        }

        DoneCommand = new DelegateCommand(DoneExecuted);
    }

    #region IFinishedViewModel implementation

    public string Title { get; }

    public string Subtitle { get; }

    public IPresentationCommand DoneCommand { get; }

    #endregion

    #region Command Handler

    /// <summary>
    /// Only the uninstall action is excluded from the launch, so an install with a pending reboot
    /// still starts the product when Done is pressed.
    /// </summary>
    private void DoneExecuted()
    {
        if (_planInfo.Action != PlanAction.Uninstall)
        {
            _productLauncher.Launch();
        }

        // Shutdown comes last, so the launch request is issued before the application is told to
        // exit.
        _applicationControls.Shutdown(_applyResult.Status);
    }

    #endregion
}
