/*
 * Turns the bootstrapper's progress and execute events into one ProgressChanged stream and carries
 * a cancel request back to the engine. Initialize subscribes four handlers and seeds overall
 * progress; each handler updates one field of a shared mutable state object, then raises
 * ProgressChanged with a fresh snapshot of all fields plus the cancel flag. After Cancel, the next
 * Progress or MSI message event has its result set to Cancel, which is how the request reaches the
 * engine.
 */
extern alias WindowsInstallerXml;

using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Metadata;
using WindowsInstallerXml::Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper
{
    internal sealed class InstallationProgress : IInstallationProgress, IInitializable
    {
        private readonly BootstrapperApplication _bootstrapper;
        private readonly IBootstrapperApplicationMetadata _bootstrapperApplicationMetadata;
        private readonly InstallationProgressState _currentInstallationProgress;
        /// <summary>
        /// Set by Cancel and never cleared; every later Progress and MSI message event reads it.
        /// </summary>
        private bool _isCanceled;

        public InstallationProgress(BootstrapperApplication bootstrapper, IBootstrapperApplicationMetadata bootstrapperApplicationMetadata)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));
            Check.NotNull(bootstrapperApplicationMetadata, nameof(bootstrapperApplicationMetadata));

            _bootstrapper = bootstrapper;
            _bootstrapperApplicationMetadata = bootstrapperApplicationMetadata;
            _currentInstallationProgress = new InstallationProgressState();
        }

        public event EventHandler<InstallationProgressChangedEventArgs>? ProgressChanged;

        public void Cancel()
        {
            _isCanceled = true;
        }

        public void Initialize()
        {
            _bootstrapper.Progress += HandleProgress;
            _bootstrapper.ExecuteMsiMessage += BootstrapperOnExecuteMsiMessage;
            _bootstrapper.ExecutePackageBegin += BootstrapperOnExecutePackageBegin;
            _bootstrapper.ExecutePackageComplete += BootstrapperOnExecutePackageComplete;

            // Until the engine's first Progress event, snapshots report one percent overall.
            _currentInstallationProgress.TotalProgress = Percentage.FromPercents(1);
        }

        public void Dispose()
        {
            _bootstrapper.Progress -= HandleProgress;
            _bootstrapper.ExecuteMsiMessage -= BootstrapperOnExecuteMsiMessage;
            _bootstrapper.ExecutePackageBegin -= BootstrapperOnExecutePackageBegin;
            _bootstrapper.ExecutePackageComplete -= BootstrapperOnExecutePackageComplete;
        }

        private void BootstrapperOnExecuteMsiMessage(object? sender, ExecuteMsiMessageEventArgs e)
        {
            TryCancel(e);

            // Only ActionStart messages with at least two non-blank data fields change the action,
            // and the second field becomes the action text. Other messages still raise
            // ProgressChanged with the unchanged state.
            if (e.MessageType == InstallMessage.ActionStart && e.Data != null && e.Data.Count > 1 &&
                !String.IsNullOrWhiteSpace(e.Data[0]) && !String.IsNullOrWhiteSpace(e.Data[1]))
            {
                _currentInstallationProgress.Action = e.Data[1];
            }

            OnProgressChanged();
        }

        private void HandleProgress(object? sender, ProgressEventArgs e)
        {
            TryCancel(e);

            _currentInstallationProgress.TotalProgress = Percentage.FromPercents(e.OverallPercentage);
            OnProgressChanged();
        }

        private void BootstrapperOnExecutePackageBegin(object? sender, ExecutePackageBeginEventArgs e)
        {
            // A package id missing from the metadata leaves Component pointing at the previous
            // package.
            if (_bootstrapperApplicationMetadata.Packages.TryGetValue(new PackageIdentity(e.PackageId), out var packageMetadata))
            {
                _currentInstallationProgress.Component = packageMetadata;
            }

            OnProgressChanged();
        }

        private void BootstrapperOnExecutePackageComplete(object? sender, ExecutePackageCompleteEventArgs e)
        {
            // Clears only the action text; Component and TotalProgress keep their last values
            // until the next package or Progress event.
            _currentInstallationProgress.Action = null;
            OnProgressChanged();
        }

        private void OnProgressChanged()
        {
            ProgressChanged?.Invoke(
                this,
                new InstallationProgressChangedEventArgs(
                    _currentInstallationProgress.TotalProgress,
                    _currentInstallationProgress.Component,
                    _currentInstallationProgress.Action,
                    _isCanceled));
        }

        /// <summary>
        /// Only Progress and MSI message events pass through here, so a cancel takes effect on the
        /// next such event, not inside Cancel itself.
        /// </summary>
        private void TryCancel(ResultEventArgs resultEventArgs)
        {
            if (_isCanceled)
            {
                resultEventArgs.Result = Result.Cancel;
            }
        }

        private sealed class InstallationProgressState
        {
            public Percentage TotalProgress { get; set; }

            public IComponentMetadata? Component { get; set; }

            public string? Action { get; set; }
        }
    }

    /// <summary>
    /// Immutable snapshot handed to ProgressChanged handlers; IsCancelling is true once Cancel has
    /// been called.
    /// </summary>
    public sealed class InstallationProgressChangedEventArgs : EventArgs
    {
        public InstallationProgressChangedEventArgs(Percentage totalProgress, [CanBeNull] IComponentMetadata? component, [CanBeNull] string? action, bool isCancelling)
        {
            TotalProgress = totalProgress;
            Component = component;
            Action = action;
            IsCancelling = isCancelling;
        }

        public Percentage TotalProgress { get; }

        public IComponentMetadata? Component { get; }

        public string? Action { get; }

        public bool IsCancelling { get; }
    }
}
