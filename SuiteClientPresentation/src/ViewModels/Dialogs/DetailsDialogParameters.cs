/*
 * Immutable input for the details dialog view model: a required message and an optional link,
 * created per call by DetailsDialogPresenter.
 */
using Foundation.Annotations;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	public record DetailsDialogParameters
	{
		public string Message { get; }
		public Uri? LearnMoreUrl { get; }

		public DetailsDialogParameters(string message, Uri? learnMoreUrl)
		{
			// A null message throws here; a null link is allowed.
			Check.NotNull(message, nameof(message));

			Message = message;
			LearnMoreUrl = learnMoreUrl;
		}
	}
}
