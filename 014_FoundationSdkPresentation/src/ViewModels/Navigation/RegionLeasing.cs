/*
 * Hands out exclusive navigators for UI regions. LeaseRegionNavigation first takes a setter lease
 * from the region manager, then wraps it in a RegionNavigation whose setter puts a view model into
 * the region and afterwards raises a Navigated notification. Releasing the returned ownership
 * disposes the setter lease, so the region can be leased again.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    internal sealed class RegionLeasing : IRegionLeasing
    {
        private readonly ICompositionNode _compositionNode;
        private readonly IRegionManager _regionManager;
        private readonly RegionNavigationNotifications _navigationNotifications;

        public RegionLeasing(
            ICompositionNode compositionNode,
            IRegionManager regionManager,
            RegionNavigationNotifications navigationNotifications)
        {
            Check.NotNull(compositionNode, nameof(compositionNode));
            Check.NotNull(regionManager, nameof(regionManager));
            Check.NotNull(navigationNotifications, nameof(navigationNotifications));

            _compositionNode = compositionNode;
            _regionManager = regionManager;
            _navigationNotifications = navigationNotifications;
        }

        public IOwnership<IRegionNavigation> LeaseRegionNavigation(Region region)
        {
            Check.NotNull(region, nameof(region));

            // Throws InvalidOperationException if the region is not registered or is already
            // leased, so at most one navigation per region is live at a time.
            var regionSetter = _regionManager.LeaseRegionSetter(region);
            return new Ownership<IRegionNavigation>(
                new RegionNavigation(_compositionNode, region, vm =>
                {
                    // The content is set before listeners are told, so Navigated handlers see the
                    // new view model already in the region; the null from Clear also flows through
                    // here.
                    regionSetter.Owned.Invoke(vm);
                    _navigationNotifications.NotifyNavigated(region, vm);
                }),
                navigation =>
                {
                    // Frees the region in the manager, so the next lease request for it succeeds.
                    regionSetter.Dispose();
                });
        }

        private sealed class RegionNavigation : IRegionNavigation
        {
            private readonly ICompositionNode _compositionNode;
            private readonly Action<IViewModel> _regionSetter;
            private readonly Region _region;

            public RegionNavigation(ICompositionNode compositionNode, Region region, Action<IViewModel> setter)
            {
                _compositionNode = compositionNode;
                _region = region;
                _regionSetter = setter;
            }

            public Region Region => _region;

            public TViewModel Navigate<TViewModel>(TViewModel viewModel)
                where TViewModel : class, IViewModel
            {
                _regionSetter.Invoke(viewModel);
                return viewModel;
            }

            public TViewModel Navigate<TViewModel>(params ExplicitDependency[] dependencies)
                where TViewModel : class, IViewModel
            {
                // Resolves the view model from the composition node with the given explicit
                // dependencies and a CleanupLifetimeStrategy built on the global task queue, then
                // routes it through the same setter as a ready instance.
                var taskQueue = _compositionNode.GetInstance<IGlobalTaskQueue>();
                var viewModel = _compositionNode.GetInstance<TViewModel>(
                    new CleanupLifetimeStrategy<TViewModel>(taskQueue),
                    dependencies);
                return Navigate(viewModel);
            }

            public void Clear()
            {
                // Passing null empties the region and still raises Navigated, with a null
                // ViewModel.
                _regionSetter.Invoke(null);
            }
        }
    }
}
