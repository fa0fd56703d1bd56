/*
 * Exposes three async commands that turn on-access scanning on, pause it after user confirmation,
 * or pause it with a fixed negative duration. Enable goes straight to the scan manager. Disable
 * first builds a pause view model and shows it in a modal Continue/Cancel dialog, then pauses for
 * the option the user selected only when the dialog returns true. The Continue button's tracking
 * notes are taken from that same selected option.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation
{
    internal class OnAccessScanControls : IOnAccessScanControls
    {
        private readonly IOnAccessScanManager onAccessScanManager;
        /// <summary>
        /// Called once per disable request, so each dialog gets a fresh pause view model.
        /// </summary>
        private readonly IFactory<IPauseDeviceProtectionViewModel> pauseProtectionFactory;
        private readonly ICustomDialogPresenter customDialogPresenter;

         /// <summary>
         /// Built once in the constructor; the properties below return these same instances on
         /// every read.
         /// </summary>
         private readonly IAsyncPresentationCommand enableCommand;
         private readonly IAsyncPresentationCommand disableCommand;
         private readonly IAsyncPresentationCommand disableForExpiredCommand;

        public OnAccessScanControls(IOnAccessScanManager onAccessScanManager, IFactory<IPauseDeviceProtectionViewModel> pauseProtectionFactory, ICustomDialogPresenter customDialogPresenter)
        {
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));
            Check.NotNull(pauseProtectionFactory, nameof(pauseProtectionFactory));
            Check.NotNull(customDialogPresenter, nameof(customDialogPresenter));

            this.onAccessScanManager = onAccessScanManager;
            this.pauseProtectionFactory = pauseProtectionFactory;
            this.customDialogPresenter = customDialogPresenter;

            enableCommand = new AsyncCommand(OnEnableAsync);
            disableCommand = new AsyncCommand(OnDisableAsync);
            disableForExpiredCommand = new AsyncCommand(OnDisableForExpiredAsync);
        }

         public IAsyncPresentationCommand EnableCommand 
         { 
             get { return enableCommand; }
         }

         public IAsyncPresentationCommand DisableCommand 
         { 
             get { return disableCommand; }
         }

         public IAsyncPresentationCommand DisableForExpiredCommand 
         { 
             get { return disableForExpiredCommand; }
         }

        private async Task OnEnableAsync()
        {
            await SetEnabledAsync(true).ConfigureAwait(false);
        }

        private async Task OnDisableAsync()
        {
            await SetEnabledAsync(false).ConfigureAwait(false);
        }

        private async Task OnDisableForExpiredAsync()
        {
            // -10000 ticks is a duration of minus one millisecond, passed as it is to the manager
            // without showing the dialog.
            await onAccessScanManager.DisableForAsync(TimeSpan.FromTicks(-10000)).ConfigureAwait(false);
        }

        private async Task SetEnabledAsync(bool value)
        {
            if (value)
            {
                await onAccessScanManager.EnableAsync().ConfigureAwait(false);
                // The return keeps the enable path from reaching the dialog below.
                return;
            }

            IPauseDeviceProtectionViewModel pauseDeviceProtection = pauseProtectionFactory.Create();
            // ShowDialog returns synchronously on the thread that invoked the command, because no
            // await comes before it in the disable path; the pause is applied only when it returns
            // true.
            bool result = customDialogPresenter.ShowDialog(CustomDialogParameters.Create(pauseDeviceProtection, "Pause device protection and continue.", (TrackingKey)"AV.Pause.DisableAV",
                new CustomDialogButtonParameters("Continue", (TrackingKey)"AV.Pause.Continue") { NotesFunc = GetPauseNotes },
                new CustomDialogButtonParameters("Cancel", (TrackingKey)"AV.Pause.Cancel")));

            if (result)
            {
                // The duration is read from the view model after the dialog closes, so it reflects
                // the user's final selection.
                await onAccessScanManager.DisableForAsync(pauseDeviceProtection.SelectedOption.Duration).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Supplies the Continue button's tracking notes: the selected option's key, or null when
        /// the dialog's view model is of another type.
        /// </summary>
        private object GetPauseNotes(IViewModel vm)
        {
            if (vm is IPauseDeviceProtectionViewModel pauseDeviceProtection)
                return pauseDeviceProtection.SelectedOption.Key.Key;

            return null;
        }
    }
}
