/*
 * Moves keyboard focus to the attached element once it has loaded; the base class detaches the
 * behavior on Unloaded, which also removes this Loaded handler.
 */
using System.Windows;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public sealed class AutoFocusBehavior: BehaviorBase<FrameworkElement>
    {
        #region  Methods

        protected override void OnAttach()
        {
            AssociatedObject.Loaded += OnUILoaded;
        }

        protected override void OnDetach()
        {
            AssociatedObject.Loaded -= OnUILoaded;
        }

        private void OnUILoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Focus();
        }

        #endregion
    }
}
