/*
 * Shows a details dialog built from a tracking placement, a title, a message and a learn-more Uri,
 * and returns a bool outcome.
 */
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
    public interface IDetailsDialogPresenter
    {
        bool ShowDialog(TrackingKey placement, string title, string message, Uri learnMoreUrl);
    }
}
