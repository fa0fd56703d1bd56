using System;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Power;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Installer.Bootstrapper.Automaton.StateRunners;

/// <summary>
/// Runs the Tornetor uninstall after its request. A shutdown watcher lives from construction until
/// Dispose, independent of RunAsync.
/// </summary>
[UsedImplicitly]
internal class UninstallTornetorStateRunner : IUninstallTornetorStateRunner, IDisposable
{
  private readonly ITornetorMigrationService _tornetorMigrationService;
  private readonly IInstallSequenceRequests _requests;
  private readonly IApplicationControls _applicationControls;
  private readonly IErrorControls _errorControls;
  private readonly ILogger _logger;
  private ShutdownWatcher _watcher;


  public UninstallTornetorStateRunner(ITornetorMigrationService tornetorMigrationService, ILogger logger, IInstallSequenceRequests requests, IApplicationControls applicationControls, IErrorControls errorControls)
  {
    _tornetorMigrationService = Check.NotNull(tornetorMigrationService, nameof(tornetorMigrationService));
    _applicationControls = Check.NotNull(applicationControls, nameof(applicationControls));
    _requests = Check.NotNull(requests, nameof(requests));
    _errorControls = Check.NotNull(errorControls, nameof(errorControls));
    _logger = logger;

    _watcher = new ShutdownWatcher();
    // A cancelled reboot shuts the application down with exit code 0, whichever stage is running.
    _watcher.RebootCancelled += (s, e) => HandleRebootCancelled();
    _watcher.Start();
  }

  public void Dispose()
  {
    _watcher.Dispose();
  }

  public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
  {
    // Outside the try, so cancellation of this wait reaches the caller instead of being logged.
    await _requests.WaitForTornetorUninstallRequestedAsync(cancellationToken).ConfigureAwait(false);
    try
    {
      // The flag is written before the transition request. If writing throws, no transition is
      // requested.
      _tornetorMigrationService.WriteTornetorMigrationFlag();
      state.RequestTransitionTo(InstallerStage.TornetorUninstall);
      // The uninstaller starts only after this 100 ms pause following the transition request.
      await Task.Delay(100).ConfigureAwait(false);

      // Not awaited: RunAsync returns while the uninstaller may still run. CancellationToken.None
      // keeps the stage token from stopping it.
      _ = Task.Run(() =>
      {
        try
        {
          _logger.Log("Tornetor uninstaller task began");
          _tornetorMigrationService.StartTornetorUninstaller();
          _logger.Log("Tornetor uninstaller task completed");
        }
        catch (Exception uex)
        {
          // Failures are only logged. No error is reported and no stage change follows.
          _logger.Log("Tornetor uninstaller task exception: " + uex.Message);
        }
      }, CancellationToken.None);
    }
    catch (Exception ex)
    {
      // Caught exceptions are logged and not rethrown, so RunAsync still completes normally. The
      // error is reported from a pool thread, as leaving this stage for Error waits on this run.
      _logger.Log("Exception in UninstallTornetorStateRunner: " + ex.Message);
      _logger.Log("UninstallTornetorStateRunner error stack trace: " + ex.StackTrace);
      _ = Task.Run(() => _errorControls.ReportInstallerError(ex.HResult, ex.Message, null, GetType().Name), CancellationToken.None);
    }
  }

  private void HandleRebootCancelled()
  {
    _logger.Log("Reboot cancelled.");
    _applicationControls.Shutdown(0);
  }
}
