/*
 * Attached IsEnabled property that, on a ScrollViewer, replaces mouse-wheel scrolling with a
 * smaller vertical step while the viewer has focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public static class SmoothScrollBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool),
                typeof(SmoothScrollBehavior),
                new PropertyMetadata(false, isEnabledChanged));

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (bool)element.GetValue(IsEnabledProperty);
        }

        private static void isEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ScrollViewer scrollViewer))
            {
                return;
            }

            // The old handler is removed before the new one is added, so toggling never leaves it
            // attached twice.
            if ((bool)e.OldValue)
            {
                scrollViewer.PreviewMouseWheel -= Smooth_PreviewMouseWheel;
            }

            if ((bool)e.NewValue)
            {
                scrollViewer.PreviewMouseWheel += Smooth_PreviewMouseWheel;
            }
        }

        private static void Smooth_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            // Without focus the event is left unhandled and the ScrollViewer scrolls in its
            // default way.
            if (scrollViewer.IsFocused)
            {
                const double divisor = 3;

                // One standard wheel notch has a Delta of 120, giving a step of 40; a positive
                // Delta (wheel up) reduces the offset toward the top.
                double toAdd = e.Delta / divisor;

                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - toAdd);
                // Marking the event handled stops the ScrollViewer's own wheel scrolling from also
                // applying.
                e.Handled = true;
            }
        }
    }
}
