/*
 * Routed event data for MainRegion's Navigated event, holding the visual added to the region, or
 * null when a child was only removed.
 */
using System.Windows;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Presentation.Views.Navigation {
    public class RegionNavigatedEventArgs : RoutedEventArgs {
        private readonly DependencyObject _content;
        public RegionNavigatedEventArgs(
            RoutedEvent routedEvent,
            DependencyObject content)
            : base(routedEvent) {
            _content = content;
        }

        public DependencyObject Content { get => _content; }
    }
}
