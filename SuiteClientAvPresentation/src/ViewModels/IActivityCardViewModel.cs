/*
 * Card view model whose only member is a command that opens its target.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IActivityCardViewModel : IViewModel
    {
        IPresentationCommand OpenCommand { get; }
    }
}
