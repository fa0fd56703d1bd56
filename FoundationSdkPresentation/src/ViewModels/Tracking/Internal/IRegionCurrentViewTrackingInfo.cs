/*
 * Gives the tracking key of the view currently shown in a navigation region.
 */
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
	internal interface IRegionCurrentViewTrackingInfo
	{
		TrackingKey GetCurrent(Region region);
	}
}
