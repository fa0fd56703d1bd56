/*
 * Hosts a collapsible dynamic header, a static header and a content element that must contain a
 * ScrollViewer. It hides the dynamic header when the content scrolls down and shows it again on
 * upward input. Setting Content finds the inner ScrollViewer once the content loads, hooks its
 * ScrollChanged, records its vertical scroll bar margin and rebuilds the show and hide
 * storyboards; header changes repeat the margin and storyboard step after the header loads. The
 * read-only IsHeaderVisible is what starts the storyboards: its change callback begins the current
 * show or hide storyboard, which animates the dynamic header's height and the scroll bar's top
 * margin together. Wheel, key, touch and thumb-drag input only call ShowHeader or set
 * IsHeaderVisible, while ScrollChanged both hides the header and, if enabled, shows it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Foundation.Annotations;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Attached;

namespace Suite.Client.Presentation.Views.Controls
{
    public partial class HeaderedScrollableContentControl : UserControl
    {
        #region Properties

        /// <summary>
        /// The element that collapses; once a new one has loaded, the scroll bar margin and both
        /// storyboards are rebuilt from its size. A null value leaves the existing storyboards in
        /// place.
        /// </summary>
        public static readonly DependencyProperty DynamicHeaderProperty = DependencyProperty.Register(
            "DynamicHeader", typeof(FrameworkElement), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(OnDynamicHeaderChanged)
        );

        public FrameworkElement DynamicHeader
        {
            get { return (FrameworkElement) GetValue(DynamicHeaderProperty); }
            set { SetValue(DynamicHeaderProperty, value); }
        }

        /// <summary>
        /// Never animated, but setting it also recomputes the scroll bar margin and the storyboards
        /// after it loads.
        /// </summary>
        public static readonly DependencyProperty StaticHeaderProperty = DependencyProperty.Register(
            "StaticHeader", typeof(FrameworkElement), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(OnStaticHeaderChanged)
        );

        public FrameworkElement StaticHeader
        {
            get { return (FrameworkElement) GetValue(StaticHeaderProperty); }
            set { SetValue(StaticHeaderProperty, value); }
        }

        /// <summary>
        /// Must hold a ScrollViewer below it; assigning it rewires scroll tracking, and
        /// FindScrollViewer throws once it loads if none is found.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(FrameworkElement), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(OnContentChanged)
        );

        public FrameworkElement Content
        {
            get { return (FrameworkElement) GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Registered read-only so only this control changes it; it starts true, and each change
        /// runs the matching storyboard in OnIsHeaderVisibleChanged.
        /// </summary>
        public static readonly DependencyPropertyKey IsHeaderVisibleProperty = DependencyProperty.RegisterReadOnly(
            "IsHeaderVisible", typeof(bool), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(true, OnIsHeaderVisibleChanged)
        );

        public bool IsHeaderVisible
        {
            get { return (bool) GetValue(IsHeaderVisibleProperty.DependencyProperty); }
            private set { SetValue(IsHeaderVisibleProperty, value); }
        }

        /// <summary>
        /// Header height travelled per second: the animation time is the header height divided by
        /// this, so a 200 high header at the default 800 takes 0.25 s. Changing it rebuilds the
        /// storyboards.
        /// </summary>
        public static readonly DependencyProperty HeaderAnimationSpeedProperty = DependencyProperty.Register(
            "HeaderAnimationSpeed", typeof(double), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(800.0, OnHeaderAnimationSpeedPropertyChanged)
        );

        public double HeaderAnimationSpeed
        {
            get { return (double) GetValue(HeaderAnimationSpeedProperty); }
            set { SetValue(HeaderAnimationSpeedProperty, value); }
        }

        /// <summary>
        /// When false, upward input shows the header only once the offset is back at 0; when true,
        /// any upward scroll shows it.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderOnScrollUpProperty = DependencyProperty.Register(
            "ShowHeaderOnScrollUp", typeof(bool), typeof(HeaderedScrollableContentControl),
            new PropertyMetadata(false)
        );

        public bool ShowHeaderOnScrollUp
        {
            get { return (bool) GetValue(ShowHeaderOnScrollUpProperty); }
            set { SetValue(ShowHeaderOnScrollUpProperty, value); }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Set after a header toggle that scrolled back; it tells OnScrollChanged to ignore the
        /// next event.
        /// </summary>
        private bool ActivateHeaderLock;
        /// <summary>
        /// Both storyboards are rebuilt by RecalculateStoryboards and stay null until a dynamic
        /// header has loaded; while null, visibility changes do not animate.
        /// </summary>
        private Storyboard HIDE_STORYBOARD;
        private Storyboard SHOW_STORYBOARD;
        /// <summary>
        /// Null before the content loads and in design mode; most handlers do nothing while it is
        /// null.
        /// </summary>
        private ScrollViewer ScrollViewer;
        /// <summary>
        /// Scroll bar margin read once per Content load, before this control adjusts it, and kept
        /// as the base so repeated recalculations do not subtract the header height twice.
        /// </summary>
        private Thickness? ScrollViewerMargin;

        #endregion
        #region Initialization

        /// <summary>
        /// A class handler catches DragDelta from any Thumb inside the control, such as the scroll
        /// bar thumb, so an upward drag can reveal the header.
        /// </summary>
        static HeaderedScrollableContentControl()
        {
            EventManager.RegisterClassHandler(
                typeof(HeaderedScrollableContentControl), Thumb.DragDeltaEvent,
                new DragDeltaEventHandler(OnScrollBarDragged)
            );
        }

        public HeaderedScrollableContentControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws ArgumentException when FindChild returns null, so a Content without a
        /// ScrollViewer fails as soon as it loads.
        /// </summary>
        private static ScrollViewer FindScrollViewer(DependencyObject d)
        {
            var result = d.FindChild<ScrollViewer>();
            if (result == null) throw new ArgumentException(
                "HeaderedScrollableContentControl requires the Content to have a ScrollViewer inside"
            );
            return result;
        }

        private static void OnDynamicHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (HeaderedScrollableContentControl) d;
            var value = e.NewValue as FrameworkElement;
            // Waiting for Loaded lets the header be measured before its height feeds the margin
            // and the animation lengths.
            if (value != null) DoAfterLoad(value, () =>
            {
                self.CalculateScrollViewerMargin();
                self.RecalculateStoryboards();
            });
        }

        private static void OnStaticHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (HeaderedScrollableContentControl) d;
            var value = e.NewValue as FrameworkElement;
            if (value != null) DoAfterLoad(value, () =>
            {
                self.CalculateScrollViewerMargin();
                self.RecalculateStoryboards();
            });
        }

        private static void OnContentChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((HeaderedScrollableContentControl) d).SetupScrollViewer();
        }

        private static void OnIsHeaderVisibleChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var self = (HeaderedScrollableContentControl) d;
            // The null-conditional calls skip animating when no storyboard has been built yet; the
            // property value still changes.
            if ((bool) e.NewValue) self.SHOW_STORYBOARD?.Begin();
            else self.HIDE_STORYBOARD?.Begin();
        }

        private static void OnHeaderAnimationSpeedPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((HeaderedScrollableContentControl) d).RecalculateStoryboards();
        }

        /// <summary>
        /// Runs the action at once if the element is loaded. Otherwise it runs on the first Loaded
        /// event only, because the handler removes itself before calling the action.
        /// </summary>
        private static void DoAfterLoad(FrameworkElement element, Action action)
        {
            if (element.IsLoaded)
            {
                action();
                return;
            }
            RoutedEventHandler onLoaded = null;
            onLoaded = (sender, e) =>
            {
                ((FrameworkElement) sender).Loaded -= onLoaded;
                action();
            };
            element.Loaded += onLoaded;
        }

        private static void OnScrollBarDragged(object d, DragDeltaEventArgs e)
        {
            var self = (HeaderedScrollableContentControl) d;
            // A negative VerticalChange is an upward drag; ShowHeader still applies its offset and
            // ShowHeaderOnScrollUp checks.
            if (e.VerticalChange < 0) self.ShowHeader();
        }

        #endregion
        #region Logic

        private void SetupScrollViewer()
        {
            // In the designer no ScrollViewer lookup happens, so a design-time Content without one
            // does not throw.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            ScrollViewerMargin = null;
            // Unhooks the previous ScrollViewer first, so old content no longer drives the header.
            if (ScrollViewer != null) ScrollViewer.ScrollChanged -= OnScrollChanged;
            ScrollViewer = null;
            var content = Content;
            if (content != null) DoAfterLoad(content, () =>
            {
                // The margin is read before CalculateScrollViewerMargin changes it, so the stored
                // base is unadjusted; the storyboards are then built from the adjusted margin.
                ScrollViewer = FindScrollViewer(content);
                ScrollViewer.ScrollChanged += OnScrollChanged;
                ScrollViewerMargin = ScrollViewerProperties.GetVerticalScrollBarMargin(ScrollViewer);
                CalculateScrollViewerMargin();
                RecalculateStoryboards();
            });
        }

        /// <summary>
        /// Moves the scroll bar's top up by HeaderElement's current height from the stored base;
        /// for example, a base top of 0 and a height of 120 gives -120. ScrollViewerMargin is
        /// assigned in the same step that sets ScrollViewer, so the early return covers the case
        /// where it is missing.
        /// </summary>
        private void CalculateScrollViewerMargin()
        {
            if (ScrollViewer == null) return;
            var scrollViewerMargin = ScrollViewerMargin.Value;
            ScrollViewerProperties.SetVerticalScrollBarMargin(ScrollViewer,
                new Thickness(
                    scrollViewerMargin.Left,
                    scrollViewerMargin.Top - HeaderElement.ActualHeight,
                    scrollViewerMargin.Right,
                    scrollViewerMargin.Bottom
                )
            );
        }

        /// <summary>
        /// Builds new storyboards on every call, so new sizes and speeds take effect on the next
        /// toggle, not in an animation already running. It reads DynamicHeader's DesiredSize but
        /// animates DynamicHeaderElement's Height.
        /// </summary>
        private void RecalculateStoryboards()
        {
            var header = DynamicHeader;
            if (header == null) return;
            // The duration is height / speed in seconds; a speed of zero makes the quotient
            // infinite or NaN, which TimeSpan.FromSeconds rejects with an exception.
            var oneSecondDistance = new Duration(TimeSpan.FromSeconds(
                header.DesiredSize.Height / HeaderAnimationSpeed
            ));
            var headerHeight = header.DesiredSize.Height;
            var element = DynamicHeaderElement;
            var hideHeaderAnimation = new DoubleAnimation
            {
                Duration = oneSecondDistance,
                From = headerHeight,
                To = 0
            };
            Storyboard.SetTarget(hideHeaderAnimation, element);
            Storyboard.SetTargetProperty(hideHeaderAnimation, new PropertyPath("Height"));
            HIDE_STORYBOARD =
                new Storyboard
                {
                    Children =
                    {
                        hideHeaderAnimation
                    }
                };
            var showHeaderAnimation = new DoubleAnimation
            {
                Duration = oneSecondDistance,
                From = 0,
                To = headerHeight
            };
            Storyboard.SetTarget(showHeaderAnimation, element);
            Storyboard.SetTargetProperty(showHeaderAnimation, new PropertyPath("Height"));
            SHOW_STORYBOARD =
                new Storyboard
                {
                    Children =
                    {
                        showHeaderAnimation
                    }
                };
            // When a ScrollViewer exists, a margin animation with the same duration is added to
            // each storyboard, so the scroll bar moves in step with the header height.
            Timeline hideAnimation, showAnimation;
            if (AddScrollViewerStoryboardAnimations(out hideAnimation, out showAnimation,
                oneSecondDistance, headerHeight))
            {
                HIDE_STORYBOARD.Children.Add(hideAnimation);
                SHOW_STORYBOARD.Children.Add(showAnimation);
            }
        }

        /// <summary>
        /// Builds the animations from the scroll bar margin as it is now, which is already adjusted
        /// by CalculateScrollViewerMargin: hide adds the header height to the top, and show takes
        /// it away. With a current top of -120 and a height of 120, hide goes from -120 to 0 and
        /// show from 0 to -120. Returns false with null outputs when there is no ScrollViewer.
        /// </summary>
        private bool AddScrollViewerStoryboardAnimations(
            out Timeline hideAnimation, out Timeline showAnimation,
            Duration shared_animationDuration = new Duration(), double shared_headerHeight = 0
        )
        {
            if (ScrollViewer == null)
            {
                hideAnimation = null;
                showAnimation = null;
                return false;
            }
            var scrollViewerMargin = ScrollViewerProperties.GetVerticalScrollBarMargin(ScrollViewer);
            var propertyPath = ScrollViewerProperties.VerticalScrollBarMarginProperty;
            hideAnimation = new ThicknessAnimation
            {
                Duration = shared_animationDuration,
                From = scrollViewerMargin,
                To = new Thickness(
                    scrollViewerMargin.Left,
                    scrollViewerMargin.Top + shared_headerHeight,
                    scrollViewerMargin.Right,
                    scrollViewerMargin.Bottom
                )
            };
            Storyboard.SetTarget(hideAnimation, ScrollViewer);
            Storyboard.SetTargetProperty(hideAnimation, new PropertyPath(propertyPath));
            showAnimation = new ThicknessAnimation
            {
                Duration = shared_animationDuration,
                From = new Thickness(
                    scrollViewerMargin.Left,
                    scrollViewerMargin.Top + shared_headerHeight,
                    scrollViewerMargin.Right,
                    scrollViewerMargin.Bottom
                ),
                To = scrollViewerMargin
            };
            Storyboard.SetTarget(showAnimation, ScrollViewer);
            Storyboard.SetTargetProperty(showAnimation, new PropertyPath(propertyPath));
            return true;
        }

        /// <summary>
        /// Acts only when a ScrollViewer exists, the header is hidden, and either the offset is 0
        /// or ShowHeaderOnScrollUp is true; returns whether it changed IsHeaderVisible.
        /// </summary>
        private bool ShowHeader()
        {
            if (ScrollViewer != null)
                if (ScrollViewer.VerticalOffset == 0 || ShowHeaderOnScrollUp)
                    if (!IsHeaderVisible)
                    {
                        IsHeaderVisible = true;
                        return true;
                    }
            return false;
        }

        #endregion
        #region Overrides

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            Check.NotNull(e, nameof(e));
            base.OnPreviewMouseWheel(e);
            // A positive Delta is a wheel turned up; this path acts only at offset 0.
            if (e.Delta > 0)
                if (ScrollViewer != null) if (ScrollViewer.VerticalOffset == 0) ShowHeader();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Re-raises the same event args on the ScrollViewer.
            if (ScrollViewer != null) ScrollViewer.RaiseEvent(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            Check.NotNull(e, nameof(e));
            base.OnPreviewKeyDown(e);
            switch (e.Key)
            {
                // Prior is Page Up; Page Up and Up go through ShowHeader's checks, while Home sets
                // IsHeaderVisible directly and skips them.
                case Key.Prior:
                case Key.Up:
                    ShowHeader();
                    break;
                case Key.Home:
                    IsHeaderVisible = true;
                    break;
            }
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            Check.NotNull(e, nameof(e));
            base.OnManipulationDelta(e);
            // A positive Y translation is a finger moving down, which calls ShowHeader.
            if (e.DeltaManipulation.Translation.Y > 0) ShowHeader();
        }

        #endregion
        #region Event handlers

        private void OnScrollChanged(object d, ScrollChangedEventArgs e)
        {
            // Consumes exactly one event after a toggle, normally the one raised by the
            // compensating scroll below.
            if (ActivateHeaderLock)
            {
                ActivateHeaderLock = false;
                return;
            }
            var scrollViewer = (ScrollViewer) d;
            var changed = false;
            if (DynamicHeader != null)
            {
                // Scrolling down hides the header, and scrolling up shows it only with
                // ShowHeaderOnScrollUp; without a DynamicHeader nothing toggles.
                if (e.VerticalChange > 0)
                {
                    if (IsHeaderVisible)
                    {
                        IsHeaderVisible = false;
                        changed = true;
                    }
                }
                else if ((e.VerticalChange < 0) && (!IsHeaderVisible) && ShowHeaderOnScrollUp)
                {
                    IsHeaderVisible = true;
                    changed = true;
                }
            }
            if (changed)
            {
                ActivateHeaderLock = true;
                // Scrolls back by the change that caused the toggle, so that movement only toggles
                // the header; for example, an offset of 40 after a +40 change returns to 0.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.VerticalChange);
            }
        }

        #endregion
    }
}
