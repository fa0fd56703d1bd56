/*
 * Card showing a count of ignored threats, with an open command.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IIgnoredCardViewModel : IViewModel
    {
        IPresentationCommand OpenCommand { get; }

        int IgnoredCount { get; }
    }
}
