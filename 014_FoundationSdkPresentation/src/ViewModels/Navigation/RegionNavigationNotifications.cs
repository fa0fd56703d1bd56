/*
 * Raises Navigated with a new RegionNavigationEventArgs on each NotifyNavigated call; with no
 * subscribers, no arguments object is created.
 */
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public sealed class RegionNavigationNotifications : IRegionNavigationNotifications
    {
        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public void NotifyNavigated(Region region, IViewModel viewModel)
        {
            Navigated?.Invoke(this, new RegionNavigationEventArgs(region, viewModel));
        }
    }
}
