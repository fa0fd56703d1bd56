/*
 * Decides after the installer's Finished stage whether to reboot the machine, then asks the reboot
 * service to do it. Initialize registers the handler for Finished only, so an Error stage does not
 * trigger it. Dispose removes the registration. The decision uses the command's restart setting
 * first and the apply result second, and each decision is logged with its inputs.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using BootstrapperApplyRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart;
using BootstrapperLaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;
using BootstrapperRelationType = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelationType;
using BootstrapperRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Restart;

namespace Foundation.Installer.Bootstrapper.Headless
{
  internal sealed class HeadlessRebootService : IContainerScopeService
  {
    private readonly IInstallerStageActions _installerStageActions;
    private readonly IApplyResult _applyResult;
    private readonly IBootstrapperCommand _bootstrapperCommand;
    private readonly ILogger _logger;
    private readonly IRebootService _rebootService;
    /// <summary>
    /// Stays null until Initialize, so Dispose before Initialize does nothing.
    /// </summary>
    private IDisposable _finishedRegistration;

    public HeadlessRebootService(
      [NotNull] IInstallerStageActions installerStageActions,
      [NotNull] IApplyResult applyResult,
      [NotNull] IBootstrapperCommand bootstrapperCommand,
      [NotNull] ILogger logger,
      [NotNull] IRebootService rebootService)
    {
      _installerStageActions = Check.NotNull(installerStageActions, nameof(installerStageActions));
      _applyResult = Check.NotNull(applyResult, nameof(applyResult));
      _bootstrapperCommand = Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));
      _logger = Check.NotNull(logger, nameof(logger));
      _rebootService = Check.NotNull(rebootService, nameof(rebootService));
    }

    public void Initialize() =>
      _finishedRegistration =
        _installerStageActions.RegisterAction(InstallerStage.Finished, HandleFinished, 0);

    public void Dispose() => _finishedRegistration?.Dispose();

    private void HandleFinished(object data)
    {
      // Never and Always decide outright. Any other Restart value reboots only if the apply result
      // says RestartInitiated, and never for the Tornetor uninstall case. E.g. RestartInitiated
      // with Action Install gives true, but the same with Uninstall plus Upgrade gives false.
      bool shouldReboot = _bootstrapperCommand.Restart switch
      {
        BootstrapperRestart.Never => false,
        BootstrapperRestart.Always => true,
        _ => IsTornetorUninstall
          ? false
          : _applyResult.RebootRequired == BootstrapperApplyRestart.RestartInitiated
      };

      // Logged whether or not a reboot follows, with every value the decision used.
      _logger.Log(
        "Is going to reboot: {0}. RebootRequired: {1}; CommandRestart: {2}; Action: {3}: Relation: {4}",
        shouldReboot,
        _applyResult.RebootRequired,
        _bootstrapperCommand.Restart,
        _bootstrapperCommand.Action,
        _bootstrapperCommand.Relation);

      if (shouldReboot)
      {
        // A nonzero return is a failure, logged as eight hex digits (5 becomes 0x00000005). It is
        // not thrown.
        int errorCode = _rebootService.Reboot(true);
        if (errorCode != 0)
        {
          _logger.Log("Failed to reboot: 0x{0:X8}.", errorCode);
        }
      }
    }

    /// <summary>
    /// True only when an uninstall runs as part of an upgrade relation.
    /// </summary>
    private bool IsTornetorUninstall =>
      _bootstrapperCommand.Action == BootstrapperLaunchAction.Uninstall
      && _bootstrapperCommand.Relation == BootstrapperRelationType.Upgrade;
  }
}
