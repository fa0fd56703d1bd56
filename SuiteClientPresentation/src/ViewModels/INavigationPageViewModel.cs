using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    /// <summary>
    /// A page that a workflow navigates to in the main region.
    /// </summary>
    public interface INavigationPageViewModel : IViewModel
    {
    }
}
