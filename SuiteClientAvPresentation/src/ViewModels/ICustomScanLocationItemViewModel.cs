/*
 * One custom scan location entry: its display name and a delete command that acts on that entry.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface ICustomScanLocationItemViewModel : IViewModel
    {
        string Name { get; }

        IPresentationCommand DeleteCommand { get; }
    }
}
