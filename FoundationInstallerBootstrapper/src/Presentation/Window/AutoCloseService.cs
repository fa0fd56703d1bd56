/*
 * Closes the installer through ClosingMediator once the stage is Finished, but only after
 * RequestCloseOnFinish has asked for it. The condition is checked at request time against the
 * current state and again on each StateChanged event, so the close fires whether Finished is
 * reached before or after the request.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Installer.Bootstrapper.Presentation.Window
{
    internal sealed class AutoCloseService : IInitializable, IDisposable
    {
        private readonly IInstallerStateInfo _installerStateInfo;
        private readonly ClosingMediator _closingMediator;

        /// <summary>
        /// Set once and never reset, so after a request any later StateChanged reporting Finished
        /// calls Close again.
        /// </summary>
        private bool _shouldCloseOnFinish;

        public AutoCloseService(IInstallerStateInfo installerStateInfo, ClosingMediator closingMediator)
        {
            Check.NotNull(installerStateInfo, nameof(installerStateInfo));
            Check.NotNull(closingMediator, nameof(closingMediator));

            _installerStateInfo = installerStateInfo;
            _closingMediator = closingMediator;
        }

        public void RequestCloseOnFinish()
        {
            _shouldCloseOnFinish = true;
            // Checking the current state at once covers an installer that is already Finished, for
            // which no further change event may come.
            TryClose(_installerStateInfo.State);
        }

#region IInitializable

        void IInitializable.Initialize()
        {
            _installerStateInfo.StateChanged += HandleStateChanged;
        }

        void IDisposable.Dispose()
        {
            _installerStateInfo.StateChanged -= HandleStateChanged;
        }

#endregion // IInitializable

#region Helpers

        private void HandleStateChanged(object sender, InstallerStateChangedEventArgs e)
        {
            TryClose(e.InstallerStage);
        }

        private void TryClose(InstallerStage installerStage)
        {
            // Both conditions are required: reaching Finished without a request, or a request in
            // any other stage, does nothing.
            if (_shouldCloseOnFinish && installerStage == InstallerStage.Finished)
            {
                _closingMediator.Close();
            }
        }

#endregion // Helpers
    }
}
