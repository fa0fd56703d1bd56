/*
 * Base for presenters that own the navigation of one region for as long as that region is
 * registered. After Initialize subscribes to the registration events, a registration event
 * carrying an equal Region leases that region's navigation. The matching unregistration event
 * disposes the lease and clears it. Subclasses reach the lease through Navigator, which throws
 * whenever no lease is held. Dispose detaches both handlers and releases any lease still held.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Common;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public abstract class ExclusiveRegionPresenter : IInitializable, IDisposable
    {
        private readonly IRegionLeasing _regionLeasing;
        private readonly IRegionRegistrationEvents _regionRegistrationEvents;
        private readonly Region _region;
        /// <summary>
        /// Null until a matching RegionRegistered event arrives, and null again after the matching
        /// RegionUnregistered event; disposing it releases the lease.
        /// </summary>
        private IOwnership<IRegionNavigation>? _navigator;

        protected ExclusiveRegionPresenter(IRegionLeasing regionLeasing, IRegionRegistrationEvents regionRegistrationEvents, Region region)
        {
            Check.NotNull(regionLeasing, nameof(regionLeasing));
            Check.NotNull(regionRegistrationEvents, nameof(regionRegistrationEvents));
            Check.NotNull(region, nameof(region));

            _regionLeasing = regionLeasing;
            _regionRegistrationEvents = regionRegistrationEvents;
            _region = region;
        }

        protected IRegionNavigation Navigator => _navigator?.Owned ?? throw new InvalidOperationException();

        protected Region Region => _region;

        public void Initialize()
        {
            // Only events raised after this call are seen, so a region registered before
            // Initialize leaves Navigator throwing.
            _regionRegistrationEvents.RegionRegistered += OnRegionRegistered;
            _regionRegistrationEvents.RegionUnregistered += OnRegionUnregistered;
        }

        private void OnRegionRegistered(object? sender, ValueEventArgs<Region> e)
        {
            // Region equality compares names by ordinal, so a different instance with the same
            // name also matches.
            if (e.Value == _region)
            {
                _navigator = _regionLeasing.LeaseRegionNavigation(_region);
            }
        }

        private void OnRegionUnregistered(object? sender, ValueEventArgs<Region> e)
        {
            if (e.Value == _region)
            {
                _navigator?.Dispose();
                _navigator = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _regionRegistrationEvents.RegionRegistered -= OnRegionRegistered;
                _regionRegistrationEvents.RegionUnregistered -= OnRegionUnregistered;

                _navigator?.Dispose();
            }
        }
    }
}
