/*
 * Behavior base that detaches itself when its element raises Unloaded; subclasses put setup and
 * teardown in OnAttach and OnDetach, which the sealed overrides call after subscribing and
 * unsubscribing the Unloaded handler.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public abstract class BehaviorBase<T> : Behavior<T> where T: FrameworkElement
    {
        #region  Methods

        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }

        #endregion

        #region Overrides

        protected sealed override void OnAttached()
        {
            AssociatedObject.Unloaded += OnUIUnloaded;

            OnAttach();
        }

        protected sealed override void OnDetaching()
        {
            AssociatedObject.Unloaded -= OnUIUnloaded;

            OnDetach();
        }

        /// <summary>
        /// Detach ends in OnDetaching, which unsubscribes this handler before calling OnDetach.
        /// </summary>
        private void OnUIUnloaded(object sender, RoutedEventArgs e)
        {
            Detach();
        }

        #endregion
    }
}
