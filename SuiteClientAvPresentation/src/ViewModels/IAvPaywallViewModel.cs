/*
 * Paywall view model that wraps a shared paywall content view model and adds a back command.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvPaywallViewModel : IViewModel
    {
        IPaywallContentViewModel Content { get; }

        IPresentationCommand BackCommand { get; }
    }
}
