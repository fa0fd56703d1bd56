/*
 * Main view model whose only member is its current Content view model.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IMainViewModel : IViewModel
    {
        IViewModel Content { get; }
    }
}
