/*
 * Defines three dialog view models. The custom dialog wraps a content view model and exposes a
 * default and a cancel command. When the content is validation aware, its validity gates the
 * default command. Each command awaits an optional caller-supplied action before closing the
 * dialog with true (default) or false (cancel). The details dialog exposes a message and a partner
 * and opens a learn-more link through the browser service, while the message view model only
 * carries text and a hyperlink handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation;
using Foundation.Annotations;
using Foundation.Diagnostics;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	internal sealed class CustomDialogViewModel : DialogViewModel, ICustomDialogViewModel
	{
		#region fields

		/// <summary>
		/// Kept as the concrete AsyncCommand rather than the interface so that ProvideSubscriptions
		/// can call NotifyCanExecuteChanged on it.
		/// </summary>
		private readonly AsyncCommand defaultCommand;
		private readonly IViewModel content;
		private readonly IAsyncPresentationCommand cancelCommand;
		private readonly CustomDialogButtonParameters defaultCommandParameters;
		private readonly CustomDialogButtonParameters cancelCommandParameters;
		private readonly string title;
		private readonly TrackingKey placement;
		private readonly bool showCancel;

		#endregion

		#region constructors

		public CustomDialogViewModel([NotNull] CustomDialogParameters parameters)
		{
			Check.NotNull(parameters, nameof(parameters));

			this.content = parameters.Content;
			// The can-execute predicate is re-queried whenever the content's IsValid changes,
			// through the binding set up in ProvideSubscriptions.
			this.defaultCommand = new AsyncCommand(this.ExecuteDefaultCommand, this.CanExecuteDefaultCommand);
			// No can-execute predicate is passed, so cancelling is not gated by validation.
			this.cancelCommand = new AsyncCommand(this.ExecuteCancelCommand, null);
			this.defaultCommandParameters = parameters.DefaultCommandParameters;
			this.cancelCommandParameters = parameters.CancelCommandParameters;
			this.title = parameters.Title;
			this.placement = parameters.Placement;
			this.showCancel = parameters.ShowCancel;
		}

		#endregion

		#region properties

		[Child]
		public IViewModel Content => this.content;

		public IAsyncPresentationCommand DefaultCommand => this.defaultCommand;

		public IAsyncPresentationCommand CancelCommand => this.cancelCommand;

		public CustomDialogButtonParameters DefaultCommandParameters => this.defaultCommandParameters;

		public CustomDialogButtonParameters CancelCommandParameters => this.cancelCommandParameters;

		public string Title => this.title;

		public TrackingKey Placement => this.placement;

		public bool ShowCancel => this.showCancel;

		#endregion

		#region methods

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			if (this.content is Foundation.Sdk.Presentation.ViewModels.Validation.IValidationAware validationAware)
			{
				// Re-raises can-execute whenever IsValid changes, so the default button's enabled
				// state follows the content's validity. Content that is not validation aware
				// yields no subscriptions.
				yield return validationAware.Bind(p => p.IsValid, this.defaultCommand.NotifyCanExecuteChanged);
			}
		}

		private async Task ExecuteDefaultCommand()
		{
			if (this.content is Foundation.Sdk.Presentation.ViewModels.Validation.IValidationAware validationAware)
			{
				// Validation runs again at execution time. If the content is still invalid, the
				// method returns without running the action or closing, so the dialog stays open.
				validationAware.Validate();

				if (!validationAware.IsValid)
				{
					return;
				}
			}

			if (this.defaultCommandParameters.Execute is { } execute)
			{
				// Because of ConfigureAwait(false), the Close call below may run off the original
				// context. If the action throws, the exception propagates and the dialog is not
				// closed.
				await execute().ConfigureAwait(false);
			}

			// True marks the dialog as confirmed. It is reached only after validation passed and
			// the optional action completed.
			this.Close(true);
		}

		private async Task ExecuteCancelCommand()
		{
			if (this.cancelCommandParameters.Execute is { } execute)
			{
				await execute().ConfigureAwait(false);
			}

			// Cancelling closes with false once the optional action has finished, regardless of
			// the content's validity.
			this.Close(false);
		}

		private bool CanExecuteDefaultCommand()
		{
			// Returns true when the content is not validation aware; otherwise it returns the
			// content's current IsValid.
			return !(this.Content is Foundation.Sdk.Presentation.ViewModels.Validation.IValidationAware validationAware) || validationAware.IsValid;
		}

		#endregion
	}

	internal sealed class DetailsDialogViewModel : ViewModel, IDetailsDialogViewModel
	{
		private readonly Suite.Common.Browser.IBrowserService browserService;
		private readonly Suite.Common.Account.SuitePartner partner;
		private readonly Uri learnMoreUri;
		private readonly string message;
		private readonly Foundation.Sdk.Presentation.ViewModels.Commands.IPresentationCommand learnMoreCommand;

		public DetailsDialogViewModel(Suite.Common.Browser.IBrowserService browserService,
			Suite.Common.Account.IPartnerInfoService partnerInfoService,
			DetailsDialogParameters detailsDialogParameters)
		{
			this.browserService = browserService;
			this.message = detailsDialogParameters.Message;
			this.learnMoreUri = detailsDialogParameters.LearnMoreUrl;
			// The partner is read once here, so the Partner property keeps the value present at
			// construction.
			this.partner = partnerInfoService.Partner;
			this.learnMoreCommand = new Foundation.Sdk.Presentation.ViewModels.Commands.DelegateCommand(this.OnLearnMore, null);
		}

		public Suite.Common.Account.SuitePartner Partner => this.partner;

		public Uri LearnMoreUrl => this.learnMoreUri;

		public string Message => this.message;

		public Foundation.Sdk.Presentation.ViewModels.Commands.IPresentationCommand LearnMoreCommand => this.learnMoreCommand;

		private void OnLearnMore()
		{
			// With no learn-more URL the command does nothing, and the browser service is not
			// called.
			if (this.LearnMoreUrl != null)
			{
				this.browserService.OpenUrl(this.LearnMoreUrl);
			}
		}
	}

	internal sealed class MessageViewModel : ViewModel, IMessageViewModel
	{
		#region fields

		private readonly string message;
		private readonly Foundation.Sdk.Presentation.Markdown.IHyperlinkHandler hyperlinkHandler;

		#endregion

		#region constructors

		/// <summary>
		/// Both values are stored as given and exposed unchanged, so the view can render the
		/// message and route hyperlink clicks to the handler.
		/// </summary>
		public MessageViewModel(MessageViewModelParameters parameters, Foundation.Sdk.Presentation.Markdown.IHyperlinkHandler hyperlinkHandler)
		{
			this.message = parameters.Message;
			this.hyperlinkHandler = hyperlinkHandler;
		}

		#endregion

		#region properties

		public string Message => this.message;

		public Foundation.Sdk.Presentation.Markdown.IHyperlinkHandler HyperlinkHandler => this.hyperlinkHandler;

		#endregion
	}
}
