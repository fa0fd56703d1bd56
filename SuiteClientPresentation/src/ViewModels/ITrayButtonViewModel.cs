/*
 * A tray button: an integer Order, an icon key, description text and the command it runs.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ITrayButtonViewModel : IViewModel
    {
        int Order { get; }

        string IconKey { get; }

        string Description { get; }

        IPresentationCommand Command { get; }
    }
}
