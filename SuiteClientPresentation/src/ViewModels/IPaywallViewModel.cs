/*
 * Paywall page made of an IPaywallContentViewModel and a back command, which keeps navigation
 * apart from the content.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IPaywallViewModel : IViewModel
    {
        IPaywallContentViewModel Content { get; }

        IPresentationCommand BackCommand { get; }
    }
}
