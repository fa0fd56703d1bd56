/*
 * Holds the paywall content as a child view model and offers a back command that leaves the
 * paywall by signing the user out.
 */
using System.ComponentModel;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class PaywallViewModel : ViewModel, IPaywallViewModel, INotifyPropertyChanged
    {
        private readonly IAuthControlService _authControlService;
        private readonly IPresentationCommand _backCommand;
        private readonly IPaywallContentViewModel _contentViewModel;

        public PaywallViewModel(IPaywallContentViewModel contentViewModel, IAuthControlService authControlService)
        {
            Check.NotNull(contentViewModel, nameof(contentViewModel));
            Check.NotNull(authControlService, nameof(authControlService));

            _authControlService = authControlService;
            _contentViewModel = contentViewModel;

            // An AuthorizationException from sign-out is caught and the command simply ends, while
            // any other exception escapes the command delegate.
            _backCommand = new AsyncCommand(async () =>
            {
                try
                {
                    // ConfigureAwait(false) means nothing after the await depends on resuming on
                    // the captured context.
                    await _authControlService.SignOutAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (AuthorizationException)
                {
                    return;
                }
            });
        }

        public IPresentationCommand BackCommand => _backCommand;

        [Child]
        public IPaywallContentViewModel Content => _contentViewModel;
    }
}
