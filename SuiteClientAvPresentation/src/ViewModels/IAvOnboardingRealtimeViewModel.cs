/*
 * Onboarding view model whose only member is the GotItCommand the view binds to.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvOnboardingRealtimeViewModel : IViewModel
    {
        IPresentationCommand GotItCommand { get; }
    }
}
