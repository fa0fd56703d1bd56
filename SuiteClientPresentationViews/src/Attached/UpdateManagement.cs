/*
 * Pushes a nullable visibility flag, held as an attached property on an element, to every update
 * control in one static set shared by all elements. A change to the property updates the
 * registered controls, and SyncWith pushes the current value on demand. UpdateRegistrar exposes
 * the static Register and Unregister through an instance interface.
 */
using System.Collections.Generic;
using System.Windows;
using Foundation.Annotations;
using Suite.Client.Presentation.ViewModels.Update;

namespace Suite.Client.Presentation.Views.Attached {
    public static class UpdateManagement {
        public static void SetIsUpdateVisible(DependencyObject element, bool? value) {
            Check.NotNull(element, nameof(element));

            element.SetValue(IsUpdateVisibleProperty, value);
        }

        public static bool? GetIsUpdateVisible(DependencyObject element) {
            Check.NotNull(element, nameof(element));

            return (bool?)element.GetValue(IsUpdateVisibleProperty);
        }

        public static readonly DependencyProperty IsUpdateVisibleProperty = DependencyProperty.RegisterAttached(
            "IsUpdateVisible", typeof(bool?), typeof(UpdateManagement), new PropertyMetadata(null, (d, e) => {
                foreach (var item in _updateControls) {
                    var v = GetIsUpdateVisible(d);

                    if (v.HasValue) {
                        item.IsVisible = v.Value;
                    }
                }
            }));

        private static readonly HashSet<IUpdateControl> _updateControls = new HashSet<IUpdateControl>();

        /// <summary>
        /// Returns false and adds nothing when the control is already registered.
        /// </summary>
        public static bool Register(IUpdateControl menuControls) {
            Check.NotNull(menuControls, nameof(menuControls));
            return _updateControls.Add(menuControls);
        }

        public static bool Unregister(IUpdateControl menuControls) {
            Check.NotNull(menuControls, nameof(menuControls));
            return _updateControls.Remove(menuControls);
        }

        public static void SyncWith(DependencyObject d) {
            Check.NotNull(d, nameof(d));
            foreach (var c in _updateControls) {
                // Unlike the change callback, null hides the controls here, because
                // GetValueOrDefault turns it into false.
                c.IsVisible = GetIsUpdateVisible(d).GetValueOrDefault();
            }
        }
    }

    internal class UpdateRegistrar : IUpdateRegistrar {
        public bool Register(IUpdateControl control) {
            return UpdateManagement.Register(control);
        }

        public bool Unregister(IUpdateControl control) {
            return UpdateManagement.Unregister(control);
        }
    }
}
