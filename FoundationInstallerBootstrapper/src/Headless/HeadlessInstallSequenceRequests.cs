/*
 * Answers the install sequence's waits from the bootstrapper command's launch action instead of
 * from user input. The install, uninstall and repair waits each complete immediately when the
 * action matches. Otherwise they return the token-based task from TaskServices.ToCancelledTask
 * instead of completing. Modify never completes immediately, and the Tornetor uninstall wait
 * always does.
 */
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using BootstrapperLaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;

namespace Foundation.Installer.Bootstrapper.Headless
{
  internal sealed class HeadlessInstallSequenceRequests : IInstallSequenceRequests
  {
    private readonly IBootstrapperCommand _bootstrapperCommand;

    public HeadlessInstallSequenceRequests(
      [NotNull] IBootstrapperCommand bootstrapperCommand)
    {
      _bootstrapperCommand =
        Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));
    }

    /// <summary>
    /// With Action Install this returns a completed task; with Action Repair it returns the
    /// token-based task instead.
    /// </summary>
    public Task WaitForInstallRequestedAsync(CancellationToken cancellationToken) =>
      _bootstrapperCommand.Action == BootstrapperLaunchAction.Install
        ? Task.CompletedTask
        : TaskServices.ToCancelledTask(cancellationToken);

    public Task WaitForUninstallRequestedAsync(
      CancellationToken cancellationToken) =>
      _bootstrapperCommand.Action == BootstrapperLaunchAction.Uninstall
        ? Task.CompletedTask
        : TaskServices.ToCancelledTask(cancellationToken);

    public Task WaitForRepairRequestedAsync(
      CancellationToken cancellationToken) =>
      _bootstrapperCommand.Action == BootstrapperLaunchAction.Repair
        ? Task.CompletedTask
        : TaskServices.ToCancelledTask(cancellationToken);

    /// <summary>
    /// Modify is never answered immediately here, whatever the launch action is.
    /// </summary>
    public Task WaitForModifyRequestedAsync(CancellationToken cancellationToken) =>
      TaskServices.ToCancelledTask(cancellationToken);

    /// <summary>
    /// Completes immediately for every launch action.
    /// </summary>
    public Task WaitForTornetorUninstallRequestedAsync(
      CancellationToken cancellationToken) => Task.CompletedTask;
  }
}
