/*
 * Navigation page that hosts one inner view model, exposed as Content typed only as the base
 * IViewModel.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanHostViewModel : INavigationPageViewModel
    {
        IViewModel Content { get; }
    }
}
