/*
 * Content host that raises a bubbling Navigated routed event whenever its visual children change.
 * The event carries the newly added visual, so ancestors and class handlers can react to the new
 * content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Foundation;
using Suite.Client.Presentation.Views.Attached;

namespace Suite.Client.Presentation.Views.Navigation {
    public class MainRegion : ContentPresenter {
        public static readonly RoutedEvent NavigatedEvent = EventManager.RegisterRoutedEvent("Navigated", RoutingStrategy.Bubble,
                typeof(EventHandler<RegionNavigatedEventArgs>), typeof(MainRegion));

        /// <summary>
        /// CLR wrapper so handlers can attach with +=.
        /// </summary>
        public event EventHandler<RegionNavigatedEventArgs> Navigated {
            add {
                AddHandler(NavigatedEvent, value);
            }
            remove {
                RemoveHandler(NavigatedEvent, value);
            }
        }

        /// <summary>
        /// When a child is only removed, visualAdded can be null, yet the event is still raised, so
        /// handlers must check Content.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved) {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            RaiseEvent(new RegionNavigatedEventArgs(NavigatedEvent, visualAdded));
        }
    }
}
