/*
 * Builds the error screen's title, subtitle and commands once, at construction, from the plan
 * action, the apply result and the reported error. Default text is chosen by the action and by
 * whether a restart is pending. Specific error data, when present, then overrides that text and
 * decides whether diagnostics are offered. Close shuts the application down with the apply status,
 * and Diagnostics calls the diagnostics launcher.
 */
using System;
using JetBrains.Annotations;
using Foundation.Installer.Bootstrapper;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Installer.Bootstrapper.Services;
using Aura = Suite.Installer.Bootstrapper.Properties.Aura;
using ApplyRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

[UsedImplicitly]
internal sealed class ErrorViewModel : ViewModel, IErrorViewModel
{
    public ErrorViewModel(
        IApplicationControls applicationControls,
        IDiagnosticsLauncher diagnosticsLauncher,
        IApplyResult applyResult,
        IPlanInfo planInfo,
        ErrorData errorData)
    {
        Action = planInfo.Action;
        CloseCommand = new DelegateCommand(() => applicationControls.Shutdown(applyResult.Status));
        DiagnosticsCommand = new DelegateCommand(diagnosticsLauncher.Launch);

        // Uninstall is checked before the reboot flag, so a failed uninstall never shows the
        // reboot-required text.
        if (planInfo.Action == PlanAction.Uninstall)
        {
            Title = Aura.Resources.ErrorView_UninstallFailed_Title;
            Subtitle = Aura.Resources.ErrorView_UninstallFailed_Description;
        }
        else if (applyResult.RebootRequired != ApplyRestart.None)
        {
            Title = Aura.Resources.ErrorView_InstallFailed_RebootRequired_Title;
            Subtitle = Aura.Resources.ErrorView_InstallFailed_RebootRequired_Description;
            // Returning here skips the error data below, so with a pending reboot the generic
            // reboot text stays and ShowDiagnostics keeps its default of false.
            return;
        }
        else
        {
            Title = Aura.Resources.ErrorView_InstallFailed_Title;
            Subtitle = Aura.Resources.ErrorView_InstallFailed_Description;
        }

        if (errorData != ErrorData.Unspecified)
        {
            if (!string.IsNullOrEmpty(errorData.ErrorGroup))
            {
                Title = errorData.ErrorGroup;
            }

            Subtitle = errorData.ErrorDescription;

            // Diagnostics are offered for any specific error except code 1626. With Unspecified
            // data the property stays false.
            ShowDiagnostics = errorData.ErrorCode != 1626;
        }
    }

    public PlanAction Action { get; }

    public string Title { get; }

    public string Subtitle { get; }

    public IPresentationCommand CloseCommand { get; }

    public IPresentationCommand DiagnosticsCommand { get; }

    public bool ShowDiagnostics { get; }
}
