/*
 * A ToggleButton whose look is driven by three visual states, CheckedVisual, UncheckedVisual and
 * IndeterminateVisual. The state is chosen from IsChecked each time it changes, and once without
 * transitions when the template is applied.
 */
using System.Windows;
using System.Windows.Controls.Primitives;


namespace Suite.Installer.Bootstrapper.Presentation.Controls
{
    public class ToggleSwitch : ToggleButton
    {
        private const string CheckedState = "CheckedVisual";
        private const string UncheckedState = "UncheckedVisual";
        private const string IndeterminateState = "IndeterminateVisual";

        public ToggleSwitch()
        {
            DefaultStyleKey = typeof(ToggleSwitch);
        }

        protected override void OnToggle()
        {
            // Clicks alternate between true and false only. Null counts as false, so an
            // indeterminate switch turns on.
            IsChecked = !IsChecked.GetValueOrDefault();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            // Without a call to base.OnChecked, the Checked routed event isn't raised from here;
            // only the visual state changes, and the same holds for the two overrides below.
            ChangeVisualState(true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            ChangeVisualState(true);
        }

        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            ChangeVisualState(true);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ChangeVisualState(false);
        }

        private void ChangeVisualState(bool useTransitions)
        {
            var stateName = IsChecked.HasValue 
                ? IsChecked.Value 
                    ? CheckedState 
                    : UncheckedState 
                : IndeterminateState;

            VisualStateManager.GoToState(this, stateName, useTransitions);
        }
    }
}
