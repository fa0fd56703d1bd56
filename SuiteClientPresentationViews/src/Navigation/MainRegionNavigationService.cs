/*
 * After Initialize, handles MainRegion's Navigated event at class level for every UserControl the
 * bubbling event passes through. For each non-null new content, it syncs header, menu and update
 * state with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Foundation;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.Views.Attached;

namespace Suite.Client.Presentation.Views.Navigation {
    

    internal class MainRegionNavigationService : IContainerScopeService {
        public void Initialize() {
            EventManager.RegisterClassHandler(typeof(UserControl), MainRegion.NavigatedEvent, new EventHandler<RegionNavigatedEventArgs>(OnRegionNavigated));
        }

        private void OnRegionNavigated(object d, RegionNavigatedEventArgs e) {
            // Skips removals, where the event carries no added visual.
            if (e.Content != default(DependencyObject)) {
                HeaderManagement.SyncWith(e.Content);
                MenuManagement.SyncWith(e.Content);
                UpdateManagement.SyncWith(e.Content);
            }
        }
    }
}
