/*
 * Tracks the outcome of the bootstrapper's apply phase by listening to engine and installer-error
 * events. Initialize attaches the handlers and Dispose detaches them, so nothing is recorded
 * before Initialize runs. Each completed package can only raise the restart requirement, and the
 * running result is written into an engine string variable. Apply completion or a reported
 * installer error marks the apply as completed and stores its status code.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using JetBrains.Annotations;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using ExecutePackageCompleteEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ExecutePackageCompleteEventArgs;
using ApplyCompleteEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs;
using ApplyRestart = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class ApplyResult : IApplyResult, IContainerScopeService, IDisposable
{
    private readonly BootstrapperApplication _bootstrapper;
    private readonly INotifyInstallerError _notifyInstallerError;
    private readonly ILogger _logger;
    private readonly IRebootRequiredService _rebootRequiredService;

    public ApplyResult(
        [NotNull] ILogger logger,
        [NotNull] BootstrapperApplication bootstrapper,
        [NotNull] INotifyInstallerError notifyInstallerError,
        [NotNull] IRebootRequiredService rebootRequiredService)
    {
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(bootstrapper, nameof(bootstrapper));
        Check.NotNull(notifyInstallerError, nameof(notifyInstallerError));
        Check.NotNull(rebootRequiredService, nameof(rebootRequiredService));
        _logger = logger;
        _bootstrapper = bootstrapper;
        _notifyInstallerError = notifyInstallerError;
        _rebootRequiredService = rebootRequiredService;
    }

    public bool IsCompleted { get; private set; }

    public int Status { get; private set; }

    /// <summary>
    /// Holds the highest restart requirement seen across all packages so far and never goes back
    /// down.
    /// </summary>
    public ApplyRestart RebootRequired { get; private set; }

    public void Initialize()
    {
        this._bootstrapper.ExecutePackageComplete += this.HandlePackageComplete;
        this._bootstrapper.ApplyComplete += this.HandleApplyComplete;
        this._notifyInstallerError.Error += this.HandleError;
    }

    public void Dispose()
    {
        this._bootstrapper.ExecutePackageComplete -= this.HandlePackageComplete;
        this._bootstrapper.ApplyComplete -= this.HandleApplyComplete;
        this._notifyInstallerError.Error -= this.HandleError;
    }

    private void HandlePackageComplete(object? sender, ExecutePackageCompleteEventArgs e)
    {
        this._logger.Log($"PackageComplete. {nameof(e.PackageId)}: {e.PackageId}; {nameof(e.Status)}: {e.Status}; {nameof(e.Restart)}: {e.Restart}.");
        bool isRebootRequired = this._rebootRequiredService.GetIsRebootRequired();
        this._logger.Log($"CustomRebootRequired: {isRebootRequired}");
        // The custom check only upgrades a package's None to RestartRequired; any other value the
        // package reports is kept as it is.
        ApplyRestart requiredState = isRebootRequired && e.Restart == ApplyRestart.None
            ? ApplyRestart.RestartRequired
            : e.Restart;
        // Relies on the ordering of ApplyRestart values, so a later package reporting None cannot
        // lower what an earlier package required.
        if (this.RebootRequired < requiredState)
        {
            // Only elevate the restart
            this.RebootRequired = requiredState;
        }

        // Rewritten after every package so the engine variable always holds the cumulative result:
        // "0" while no restart is needed, "1" once any package needs one.
        this._bootstrapper.Engine.StringVariables[BootstrapperWellKnownVariables.RebootRequired.BootstrapperName]
            = this.RebootRequired == ApplyRestart.None ? "0" : "1";
    }

    private void HandleApplyComplete(object? sender, ApplyCompleteEventArgs e)
    {
        this._logger.Log($"ApplyComplete. {nameof(e.Status)}: {e.Status}; {nameof(e.Restart)}: {e.Restart}.");
        this.IsCompleted = true;
        this.Status = e.Status;
    }

    /// <summary>
    /// An installer error also ends the apply, and its error code becomes Status; if ApplyComplete
    /// fires afterwards, it overwrites that code with the engine's status.
    /// </summary>
    private void HandleError(object? sender, Foundation.Common.ValueEventArgs<ErrorData> e)
    {
        this.IsCompleted = true;
        this.Status = e.Value.ErrorCode;
    }
}
