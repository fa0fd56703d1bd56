using System;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    /// <summary>
    /// Reports regions as they are registered with, and unregistered from, the region manager.
    /// </summary>
    public interface IRegionRegistrationEvents
    {
        event EventHandler<ValueEventArgs<Region>> RegionRegistered;

        event EventHandler<ValueEventArgs<Region>> RegionUnregistered;
    }
}
