/*
 * Provides a separator entry for the tray with sort key 11 and a command whose action does
 * nothing.
 */
namespace Suite.Client.Av.Presentation.ViewModels.Tray.Separators
{
    using Foundation.Sdk.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.ViewModels.Commands;

    internal class AvProtectionTraySeparatorViewModel
        : ViewModel, IAvProtectionTraySeparatorViewModel
    {
        private readonly IPresentationCommand _command;

        public AvProtectionTraySeparatorViewModel()
        {
            // Command with an empty action, so executing this entry has no effect.
            this._command = new DelegateCommand(() => { });
        }

        public int Order => 11;

        public string IconKey => string.Empty;

        public string Description => string.Empty;

        public IPresentationCommand Command => this._command;
    }
}
