/*
 * Supplies the tray's quit button: a command that shuts the application down, the localized Quit
 * text, an empty icon key and the highest possible Order.
 */
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Properties;

namespace Suite.Client.Presentation.ViewModels.Tray
{
    internal class QuitTrayButtonViewModel : ViewModel, IQuitTrayButtonViewModel
    {
        public QuitTrayButtonViewModel(IApplicationControls applicationControls)
        {
            Foundation.Annotations.Check.NotNull(applicationControls, nameof(applicationControls));

            // The lambda captures applicationControls directly, so no field holds it, and each
            // execution passes 0 to Shutdown.
            _command = new DelegateCommand(() => applicationControls.Shutdown(0), null);
        }

        public int Order => int.MaxValue;
        public string IconKey => string.Empty;
        public string Description => Resources.Quit;

        public IPresentationCommand Command => _command;
        private readonly IPresentationCommand _command;
    }
}
