/*
 * A dashboard banner whose only member is an integer Priority.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IDashboardBannerViewModel : IViewModel
    {
        int Priority { get; }
    }
}
