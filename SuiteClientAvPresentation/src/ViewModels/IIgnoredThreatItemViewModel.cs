/*
 * One ignored threat entry: its name and an unignore command that acts on that entry.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IIgnoredThreatItemViewModel : IViewModel
    {
        string Name { get; }

        IPresentationCommand UnignoreCommand { get; }
    }
}
