/*
 * Content host that can delay swapping its content so a transition can run. Setting Content stores
 * the value as pending. If something is already shown, ContentChanging is raised and the old
 * content stays until EndSetContent is called; otherwise the swap happens at once. EndSetContent
 * moves the pending value into the inherited Content and raises ContentChanged when that value is
 * not null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Sdk.Presentation.Controls
{
    public class TransitionControl: UserControl
    {
        #region Static Fields

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(Object), typeof(TransitionControl), new FrameworkPropertyMetadata(ContentChangedCallback));

        /// <summary>
        /// Direct routing: only handlers attached to this control itself receive these events.
        /// </summary>
        public static readonly RoutedEvent ContentChangingEvent = EventManager.RegisterRoutedEvent("ContentChanging", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TransitionControl));

        public static readonly RoutedEvent ContentChangedEvent = EventManager.RegisterRoutedEvent("ContentChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TransitionControl));

        #endregion

        #region Fields

        /// <summary>
        /// Holds the last value set through Content; if Content changes twice before EndSetContent,
        /// only the latest value is shown.
        /// </summary>
        private Object pendingContent;

        #endregion

        #region Routed Events

        public event RoutedEventHandler ContentChanging
        {
            add { AddHandler(ContentChangingEvent, value); }
            remove { RemoveHandler(ContentChangingEvent, value); }
        }

        public event RoutedEventHandler ContentChanged
        {
            add { AddHandler(ContentChangedEvent, value); }
            remove { RemoveHandler(ContentChangedEvent, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the inherited Content: this property holds the requested content, while
        /// base.Content holds what is currently displayed.
        /// </summary>
        public new Object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        #endregion

        #region Callbacks

        private static void ContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TransitionControl)d).OnContentChanged(e.NewValue);
        }

        #endregion

        #region  Methods

        private void OnContentChanged(Object newValue)
        {
            pendingContent = newValue;

            if (base.Content != null)
            {
                RaiseEvent(new RoutedEventArgs(ContentChangingEvent));
            }
            else
            {
                EndSetContent();
            }
        }

        /// <summary>
        /// Completes the swap started by ContentChanging; with null pending it clears the display
        /// without raising ContentChanged.
        /// </summary>
        public void EndSetContent()
        {
            base.Content = pendingContent;

            if (base.Content != null)
            {
                RaiseEvent(new RoutedEventArgs(ContentChangedEvent));
            }
        }

        #endregion
    }
}
