/*
 * Behavior that starts a window drag-move when the left mouse button is pressed on the Window; the
 * handler is added on attach and removed on detach.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public sealed class DragMoveBehavior : BehaviorBase<System.Windows.Window>
    {
        protected override void OnAttach()
        {
            AssociatedObject.MouseLeftButtonDown += AssociatedElementMouseLeftButtonDown;
        }

        protected override void OnDetach()
        {
            AssociatedObject.MouseLeftButtonDown -= AssociatedElementMouseLeftButtonDown;
        }

        private void AssociatedElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, so the press is checked as still current
            // before calling it.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                try
                {
                    // Sometimes this crashes on MouseDown event.
                    AssociatedObject.DragMove();
                }
                catch (InvalidOperationException)
                {
                    // Can't find why this occurs so just ignore it.
                }
            }
        }
    }
}
