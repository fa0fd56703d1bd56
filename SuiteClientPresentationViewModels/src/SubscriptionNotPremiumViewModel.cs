/*
 * Offers two commands to a user without a premium plan: one opens the upgrade-plan URL in a
 * browser, and the other signs out.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Suite.Common.Browser;

namespace Suite.Client.Presentation.ViewModels
{
	internal sealed class SubscriptionNotPremiumViewModel : ViewModel, ISubscriptionNotPremiumViewModel
	{
		private readonly IAuthControlService _authService;

		private readonly IPresentationCommand _upgradePlanCommand;
		private readonly IAsyncPresentationCommand _signOutCommand;

		public SubscriptionNotPremiumViewModel
		(
			[NotNull] IAuthControlService authService,
			[NotNull] IExternalUrlsSource externalUrlsSource,
			[NotNull] IBrowserService browserService
		)
		{
			Check.NotNull(authService, nameof(authService));
			Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
			Check.NotNull(browserService, nameof(browserService));

			// The URL source and browser service are not kept as fields and survive only inside
			// the upgrade command's lambda.
			_authService = authService;

			// The URL is fetched each time the command runs, not once at construction.
			_upgradePlanCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetUpgradePlanUrl()));
			_signOutCommand = new AsyncCommand(SignOut);
		}

		public IPresentationCommand UpgradePlanCommand => _upgradePlanCommand;

		public IAsyncPresentationCommand SignOutCommand => _signOutCommand;

		private async Task SignOut()
		{
			try
			{
				// An AuthorizationException ends the command normally, while any other exception
				// still propagates out of the async command.
				await _authService.SignOutAsync().ConfigureAwait(false);
			}
			catch (AuthorizationException)
			{
				// Silently cancel.
			}
		}
	}
}
