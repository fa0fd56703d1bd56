/*
 * Non-premium subscription page: an upgrade command and an async sign-out command.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ISubscriptionNotPremiumViewModel : IViewModel
    {
        IPresentationCommand UpgradePlanCommand { get; }

        IAsyncPresentationCommand SignOutCommand { get; }
    }
}
