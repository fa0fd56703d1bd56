using System;
using System.Collections.Generic;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    /// <summary>
    /// Regions are places in the views that show one view model at a time; a host registers the
    /// setter that puts content in its region.
    /// </summary>
    public interface IRegionManager
    {
        IEnumerable<Region> RegisteredRegions { get; }

        /// <summary>
        /// Disposing the result unregisters the region.
        /// </summary>
        IDisposable RegisterRegion(Region region, Action<IViewModel> contentSetter);

        /// <summary>
        /// Gives exclusive use of the region's content setter until the ownership is disposed.
        /// </summary>
        IOwnership<Action<IViewModel>> LeaseRegionSetter(Region region);
    }
}
