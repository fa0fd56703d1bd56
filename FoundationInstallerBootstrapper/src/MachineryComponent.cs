/*
 * Registers the installer machinery in the composition container: detection, install mode,
 * planning, apply result, progress, stage actions, error handling, the command, upgrade packages,
 * reboot and the Tornetor services. Several implementations are registered under two or three
 * interfaces at once, so a writer and a reader can share state through different interfaces.
 */
using System;
using LaunchApp = Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Foundation.Installer;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Annotations;


namespace Foundation.Installer.Bootstrapper
{
    internal sealed class MachineryComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // IDetectResult is what InstallModeAdapter reads to derive install mode and major
            // upgrade.
            registrar.RegisterSingleton<IDetectResult, DetectState>();

            registrar.RegisterSingleton<Foundation.Installer.Common.IInstallMode, InstallModeAdapter>();

            // PlannerService needs IComponentPlanner and IPlanInfo, both registered below. Its
            // Initialize subscribes to the bootstrapper's planning events, and its Dispose
            // unsubscribes.
            registrar.AppendContainerScopeService<PlannerService>();
            registrar.RegisterSingleton<IComponentPlanner, IComponentSelector, ComponentPlanner>();

            registrar.AppendContainerScopeService<ApplyResult>();
            registrar.RegisterSingleton<IApplyResult, ApplyResult>();

            // PlanControl writes the chosen action through IPlanInfoSetter, and PlannerService
            // reads that action back through IPlanInfo.
            registrar.RegisterSingleton<IPlanInfo, IPlanInfoSetter, PlanInfo>();
            registrar.RegisterSingleton<IPlanControl, IPlanNotify, PlanControl>();

            registrar.RegisterSingleton<IInstallationProgress, InstallationProgress>();

            // InstallerStageActions subscribes to stage changes only in Initialize and
            // unsubscribes in Dispose.
            registrar.RegisterSingleton<IInstallerStageActions, InstallerStageActions>();

            // InstallerErrorMediator is registered under all three error interfaces. Its ErrorData
            // property holds the latest report made through ReportInstallerError.
            registrar.RegisterSingleton(
                new Type[]
                {
                    typeof(INotifyInstallerError),
                    typeof(IErrorControls),
                    typeof(IErrorResult)
                },
                typeof(InstallerErrorMediator),
                false);

            registrar.RegisterSingleton<IBootstrapperCommand, BootstrapperCommand>();

            registrar.AppendContainerScopeService<BootstrapperCommandLoggingService>();
            registrar.AppendContainerScopeService<BootstrapperErrorNotifier>();
            registrar.AppendContainerScopeService<BootstrapperSourceResolver>();

            registrar.RegisterSingleton<IUpgradePackageProvider, IUpgradePackageRegister, UpgradePackageManager>();

            registrar.RegisterSingleton<IRebootService, RebootService>();

            registrar.RegisterSingleton<INotifyTornetorUpdate, TornetorUpdateMediator>();

            registrar.RegisterSingleton<Foundation.Installer.Bootstrapper.Services.ITornetorMigrationService, TornetorMigrationService>();
        }
    }
}
