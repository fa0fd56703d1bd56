/*
 * Provides a separator entry for the tray with sort key 17, one above the stop-scan entry, and a
 * command that does nothing.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Tray.Separators
{
    using Foundation.Sdk.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.ViewModels.Commands;

    internal class AvScanActionsTraySeparatorViewModel : ViewModel, IAvScanActionsTraySeparatorViewModel
    {
        private readonly IPresentationCommand _command;

        public AvScanActionsTraySeparatorViewModel()
        {
            // Command with an empty action, so executing this entry has no effect.
            this._command = new DelegateCommand(() => { });
        }

        public int Order => 17;

        public string IconKey => string.Empty;

        public string Description => string.Empty;

        public IPresentationCommand Command => this._command;
    }
}
