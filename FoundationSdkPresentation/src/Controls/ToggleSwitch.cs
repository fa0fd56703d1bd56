/*
 * Toggle button whose default style is looked up by its own type and whose visual state follows
 * IsChecked. Each checked, unchecked or indeterminate change calls the base handler, which raises
 * the routed event. It then moves to the Checked, Unchecked or NotDetermined state.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Foundation.Sdk.Presentation.Controls
{
    public class ToggleSwitch: ToggleButton
    {
        #region Constructors

        public ToggleSwitch()
        {
            DefaultStyleKey = typeof(ToggleSwitch);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Clicking never produces the indeterminate state: null and false both become true and
        /// true becomes false, even with IsThreeState set.
        /// </summary>
        protected override void OnToggle()
        {
            IsChecked = !IsChecked.GetValueOrDefault();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            GotoCheckedState(true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            GotoCheckedState(true);
        }

        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            base.OnIndeterminate(e);
            GotoCheckedState(true);
        }

        #endregion

        #region  Methods

        private void GotoCheckedState(Boolean animated)
        {
            var state = IsChecked == true
                ? "Checked"
                : IsChecked == false
                    ? "Unchecked"
                    : "NotDetermined";

            VisualStateManager.GoToState(this, state, animated);
        }

        #endregion
    }
}
