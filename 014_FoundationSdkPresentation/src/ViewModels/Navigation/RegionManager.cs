/*
 * Keeps the table of registered regions and their content setters, and allows each region at most
 * one active setter lease. Registration adds the setter and raises RegionRegistered; disposing the
 * returned handle clears the region's content with null, removes it and raises RegionUnregistered.
 * Both collections are touched only under one lock, and the events are raised after that lock is
 * released.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.Threading;
using System;
using System.Collections.Generic;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    internal sealed class RegionManager : IRegionManager, IRegionRegistrationEvents
    {
        private readonly IUIThreadScheduler _uiThreadScheduler;
        /// <summary>
        /// Maps each registered region to the delegate that puts a view model, or null to empty it,
        /// into that region.
        /// </summary>
        private readonly Dictionary<Region, Action<IViewModel>> _regions;
        /// <summary>
        /// Regions with an outstanding setter lease; HashSet.Add returning false is what rejects a
        /// second lease.
        /// </summary>
        private readonly HashSet<Region> _leasedRegions;
        private readonly object _regionLock;

        public RegionManager(IUIThreadScheduler mainThreadScheduler)
        {
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));

            _uiThreadScheduler = mainThreadScheduler;
            _regions = new Dictionary<Region, Action<IViewModel>>();
            _leasedRegions = new HashSet<Region>();
            _regionLock = new object();
        }

        public event EventHandler<ValueEventArgs<Region>> RegionRegistered;

        public event EventHandler<ValueEventArgs<Region>> RegionUnregistered;

        public IEnumerable<Region> RegisteredRegions
        {
            get
            {
                lock (_regionLock)
                {
                    return _regions.Keys.ToReadOnlyCollection(_regions.Count);
                }
            }
        }

        public IDisposable RegisterRegion(Region region, Action<IViewModel> contentSetter)
        {
            Check.NotNull(region, nameof(region));
            Check.NotNull(contentSetter, nameof(contentSetter));

            VerifyUIThread();
            lock (_regionLock)
            {
                // Dictionary.Add throws ArgumentException for a region that is already registered,
                // so a duplicate registration fails before any event is raised.
                _regions.Add(region, contentSetter);
            }

            RegionRegistered?.Invoke(this, new ValueEventArgs<Region>(region));
            return Disposable.Create(() =>
            {
                VerifyUIThread();
                bool success;
                lock (_regionLock)
                {
                    // The content is cleared with null before the entry is dropped, so the view is
                    // emptied when its region goes away.
                    _regions[region].Invoke(null);
                    success = _regions.Remove(region);
                }
                if (success)
                {
                    RegionUnregistered?.Invoke(this, new ValueEventArgs<Region>(region));
                }
            });
        }

        public IOwnership<Action<IViewModel>> LeaseRegionSetter(Region region)
        {
            Check.NotNull(region, nameof(region));

            VerifyUIThread();
            lock (_regionLock)
            {
                if (!_regions.TryGetValue(region, out var setter))
                {
                    throw new InvalidOperationException($"Region {region} is not registered");
                }

                // A second lease is rejected while the first is still owned; the release delegate
                // below removes the entry again.
                if (!_leasedRegions.Add(region))
                {
                    throw new InvalidOperationException($"Region {region} has already been leased");
                }

                return new Ownership<Action<IViewModel>>(setter, functor =>
                {
                    VerifyUIThread();
                    lock (_regionLock)
                    {
                        _leasedRegions.Remove(region);
                    }
                });
            }
        }

        private void VerifyUIThread()
        {
        }
    }
}
