/*
 * Shows a dialog with a message, an optional learn-more link and a single Close button. Each call
 * wraps the message and link in DetailsDialogParameters. The factory then creates a fresh view
 * model with those parameters as an explicit dependency. That model is handed to the shared custom
 * dialog presenter.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	internal sealed class DetailsDialogPresenter : IDetailsDialogPresenter
	{
		private readonly ICustomDialogPresenter _customDialogPresenter;
		private readonly IFactory<IDetailsDialogViewModel> _detailsDialogFactory;

		public DetailsDialogPresenter(
			ICustomDialogPresenter customDialogPresenter,
			IFactory<IDetailsDialogViewModel> detailsDialogFactory)
		{
			Check.NotNull(customDialogPresenter, nameof(customDialogPresenter));
			Check.NotNull(detailsDialogFactory, nameof(detailsDialogFactory));

			_customDialogPresenter = customDialogPresenter;
			_detailsDialogFactory = detailsDialogFactory;

		}

		public bool ShowDialog(TrackingKey placement, string title, string message, Uri? learnMoreUrl)
		{
			// The parameters constructor rejects a null message before any view model is created.
			var detailsDialogParameters = new DetailsDialogParameters(message, learnMoreUrl);

			var model = _detailsDialogFactory.Create(ExplicitDependency.From(detailsDialogParameters));

			// Only a default button is passed, so no cancel button is shown; the presenter's
			// result is returned unchanged.
			return _customDialogPresenter.ShowDialog(CustomDialogParameters.Create(model, title, placement,
				new CustomDialogButtonParameters("Close", (TrackingKey)"DetailsDialog.Close.Key")));
		}
	}
}
