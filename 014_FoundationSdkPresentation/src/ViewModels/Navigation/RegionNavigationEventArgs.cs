/*
 * Carries the region and the view model just placed in it for a navigation event.
 */
using Foundation.Annotations;
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public sealed class RegionNavigationEventArgs : EventArgs
    {
        private readonly Region _region;
        private readonly IViewModel _viewModel;

        public RegionNavigationEventArgs(Region region, IViewModel viewModel)
        {
            Check.NotNull(region, nameof(region));

            _region = region;
            // No null check here: a cleared region is reported with a null view model.
            _viewModel = viewModel;
        }

        public Region Region => _region;

        public IViewModel ViewModel => _viewModel;
    }
}
