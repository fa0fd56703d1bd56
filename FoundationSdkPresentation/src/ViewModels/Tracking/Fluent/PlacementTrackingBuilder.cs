/*
 * Holds the placement source that a view model's tracking definition will use, and replaces it on
 * each call to Placement, PlacementFromParent or PlacementFromRegion, so the last call wins. The
 * navigation flag is folded into the source only when an explicit source is created.
 * DoNotTrackNavigated rebuilds an existing explicit source with the flag turned off.
 * BuildPlacementSource hands the current source to the derived builder's Build.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
    public abstract class PlacementTrackingBuilder<TViewModel, TDerived> : NotesTrackingBuilder<TViewModel, TDerived>
        where TDerived : PlacementTrackingBuilder<TViewModel, TDerived>
        where TViewModel : IViewModel
    {
        private PlacementSource _placementSource;
        private bool _trackNavigation;

        protected PlacementTrackingBuilder()
        {
            // Without any placement call, placement is derived from the parent and navigation is
            // tracked.
            _placementSource = new DeriveParentPlacementSource();
            _trackNavigation = true;
        }

        /// <summary>
        /// Defines that a fixed placement should be tracked.
        /// </summary>
        /// <param name="placement">The placement to track.</param>
        /// <returns></returns>
        public TDerived Placement(TrackingKey placement)
        {
            Check.NotNull(placement, nameof(placement));
            Check.Condition(() => placement != TrackingKey.None, nameof(placement), $"{placement} cannot be tracked because it's the default value.");

            // The flag is captured here, so calling DoNotTrackNavigated either before or after
            // this ends with navigation off. NotesFunc is read inside the lambda, so Notes may be
            // called after Placement and still apply. The view model is passed as both arguments.
            _placementSource = new ExplicitPlacementSource(new ViewTrackingDefinition((vm) => placement,
                                                                                      (vm) => NotesFunc?.Invoke((TViewModel)vm, vm)),
                                                           _trackNavigation);

            return (TDerived)this;
        }

        /// <summary>
        /// Defines that a placement should be tracked based on a function that takes the view model as parameter.
        /// </summary>
        /// <param name="placementFunc"></param>
        /// <returns></returns>
        public TDerived Placement(System.Func<TViewModel, TrackingKey> placementFunc)
        {
            Check.NotNull(placementFunc, nameof(placementFunc));

            _placementSource = new ExplicitPlacementSource(new ViewTrackingDefinition((vm) => placementFunc((TViewModel)vm),
                                                                                      (vm) => NotesFunc?.Invoke((TViewModel)vm, vm)),
                                                           _trackNavigation);

            return (TDerived)this;
        }

        /// <summary>
        /// Disables tracking navigation in the current pane/page/dialog.
        /// </summary>
        /// <returns></returns>
        public TDerived DoNotTrackNavigated()
        {
            _trackNavigation = false;

            // Only an explicit source carries the flag; parent- and region-derived sources are
            // left unchanged.
            if (_placementSource is ExplicitPlacementSource src)
            {
                _placementSource = new ExplicitPlacementSource(src.Definition, _trackNavigation);
            }

            return (TDerived)this;
        }

        public TDerived PlacementFromParent()
        {
            _placementSource = new DeriveParentPlacementSource();
            return (TDerived)this;
        }

        public TDerived PlacementFromRegion(Region region)
        {
            Check.NotNull(region, nameof(region));
            // This replaces any earlier explicit placement and drops both its definition and its
            // navigation flag.
            _placementSource = new DeriveCurrentFromRegionPlacementSource(region);
            return (TDerived)this;
        }

        protected PlacementSource BuildPlacementSource()
        {
            return _placementSource;
        }
    }
}
