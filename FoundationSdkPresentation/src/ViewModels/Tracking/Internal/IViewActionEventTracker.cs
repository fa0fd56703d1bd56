/*
 * Records view events and action events, each keyed by a placement and carrying a free-form notes
 * object.
 */
namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
	internal interface IViewActionEventTracker
	{
		void TrackView(TrackingKey placement, object notes);

		void TrackAction(TrackingKey placement, TrackingKey action, object notes);
	}
}
