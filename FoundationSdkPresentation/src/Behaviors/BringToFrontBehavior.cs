/*
 * Behavior for a Window that raises it above other windows once it has loaded.
 */
using System.Windows;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public sealed class BringToFrontBehavior : BehaviorBase<System.Windows.Window>
    {
        protected override void OnAttach()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetach()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var associatedWindow = (System.Windows.Window)sender;

            // Switching Topmost on and straight off lifts a normal window to the top without
            // leaving it pinned there; a window that is already topmost is activated instead.
            if (!associatedWindow.Topmost)
            {
                associatedWindow.Topmost = true;
                associatedWindow.Topmost = false;
            }
            else
            {
                associatedWindow.Activate();
            }
        }
    }
}
