/*
 * Acts as the application when no UI is shown. Run returns at once, and the run's end is signalled
 * only through Exited. Exited is raised when the installer reaches the Finished or Error stage.
 * Initialize must be called for that stage action to be registered, and Dispose removes it. The
 * exit value is the reported error code when error data exists, otherwise the apply status.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Installer.Bootstrapper.Headless
{
  internal sealed class HeadlessApplication : IApplication, IInitializable, IDisposable
  {
    private readonly IInstallerStageActions _installerStageActions;
    private readonly IErrorResult _errorResult;
    private readonly IApplyResult _applyResult;
    private readonly DisposableBag _disposableBag;

    public HeadlessApplication(
      [NotNull] IInstallerStageActions installerStageActions,
      [NotNull] IErrorResult errorResult,
      [NotNull] IApplyResult applyResult)
    {
      Check.NotNull(installerStageActions, nameof(installerStageActions));
      Check.NotNull(errorResult, nameof(errorResult));
      Check.NotNull(applyResult, nameof(applyResult));
      _installerStageActions = installerStageActions;
      _errorResult = errorResult;
      _applyResult = applyResult;
      _disposableBag = new DisposableBag(1); // One registration at most.
    }

    public event EventHandler<ValueEventArgs<int>> Exited;

    /// <summary>
    /// Has no module resources to offer; any read of this property throws.
    /// </summary>
    public IModuleResource Resources => throw new NotSupportedException();

    public void Dispose() => _disposableBag.Dispose();

    public void Initialize()
    {
      var finishRegistration = _installerStageActions.RegisterAction(
        OnExited,
        int.MaxValue,
        InstallerStage.Finished,
        InstallerStage.Error);

      _disposableBag.Add(finishRegistration);
    }

    public void Run()
    {
    }

    private void OnExited(object data)
    {
      // Error data wins over status: with no ErrorData the apply Status is reported, while
      // ErrorData with ErrorCode 5 reports 5 regardless of Status.
      Exited?.Invoke(this, new ValueEventArgs<int>(_errorResult.ErrorData?.ErrorCode ?? _applyResult.Status));
    }
  }
}
