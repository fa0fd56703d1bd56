/*
 * Shared base for the progress screens. Between initialization and cleanup it listens to
 * installation progress, copies the total progress straight into Progress and turns each event
 * into a status line. Status text follows an order of precedence: cancelling first, then the
 * engine's action text, then the component being processed with an install or uninstall prefix. An
 * event with none of these leaves the previous message in place.
 */
using System;
using System.Security;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Installer.Bootstrapper;

using Aura = Suite.Installer.Bootstrapper.Properties.Aura;


namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation
{
    /// <summary>
    /// Represents the base view model leveraged by a view that will render the processing state of the application
    /// for installations and modifications.
    /// </summary>
    internal abstract class ProcessingViewModel : ViewModel,IProcessingViewModel
    {
        private readonly IInstallationProgress _installationProgress;

        private readonly IPlanInfo _planInfo;

        private string _statusMessage;

        private double _progress;

        #region ProcessingViewModel members

        protected ProcessingViewModel(
            IInstallationProgress installationProgress,
            IPlanInfo planInfo)
        {
            _installationProgress = installationProgress;
            _planInfo = planInfo;

            // Starts empty, so the status text is never null before the first progress event.
            _statusMessage = string.Empty;
        }

        #endregion

        #region IProcessingViewModel implementation

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }

            private set
            {
                SetProperty(ref _statusMessage,value);
            }
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public double Progress
        {
            get
            {
                return _progress;
            }

            private set
            {
                SetProperty(ref _progress,value);
            }
        }

        #endregion

        protected override void OnInitialize()
        {
            // Subscription waits for initialization and is undone in OnCleanup. Without that
            // pairing, the event source would keep this view model alive and updating after its
            // screen is gone.
            _installationProgress.ProgressChanged += InstallationProgressOnProgressChanged;
        }

        protected override void OnCleanup()
        {
            _installationProgress.ProgressChanged -= InstallationProgressOnProgressChanged;
        }

        private void InstallationProgressOnProgressChanged(
            object sender,
            InstallationProgressChangedEventArgs e)
        {
            // Go ahead and push the progress straight through.
            Progress = e.TotalProgress.Value;

            if (e.IsCancelling)
            {
                StatusMessage = FormatText(Aura.Resources.Processing_Cancelling);
                return;
            }

            if (e.Action != null)
            {
                StatusMessage = FormatText(e.Action);
                return;
            }

            if (e.Component != null)
            {
                var prefix = _planInfo.Action == PlanAction.Uninstall
                    ? Aura.Resources.Processing_Uninstalling
                    : Aura.Resources.Processing_Installing;

                // The component line builds its own ellipsis instead of using FormatText: the
                // prefix, a space, the display name, then "...".
                StatusMessage = $"{prefix} {e.Component.DisplayName}...";
            }
        }

        /// <summary>
        /// Normalises trailing dots to an ellipsis: "Cancelling." and "Cancelling..." both become
        /// "Cancelling...", and "Working" becomes "Working...".
        /// </summary>
        private static string FormatText(string value)
        {
            return value.TrimEnd('.') + "...";
        }
    }
}
