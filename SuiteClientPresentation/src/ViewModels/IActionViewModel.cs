/*
 * An action item with an id, display text and the command it runs; IUpdateWallViewModel lists
 * these in Actions.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IActionViewModel : IViewModel
    {
        IPresentationCommand ActionCommand { get; }

        string Id { get; }

        string Text { get; }
    }
}
