using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public interface IRegionNavigationNotifications
    {
        /// <summary>
        /// Raised after a region's content has changed.
        /// </summary>
        event EventHandler<RegionNavigationEventArgs> Navigated;
    }
}
