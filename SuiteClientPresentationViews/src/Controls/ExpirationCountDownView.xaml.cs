/*
 * Shows a countdown to a target time in a WPF control, refreshing day, hour, minute and second
 * blocks once per second. The target is compared with DateTime.UtcNow, so it is treated as UTC.
 * Changing TargetDate restarts a dispatcher timer if the target is in the future and draws the
 * first frame at once; otherwise the counter grid is collapsed. Each tick recomputes the remaining
 * time and hides leading zero units. When time runs out, a tick stops the timer, flags completion
 * and raises the completion event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;

namespace Suite.Client.Presentation.Views.Controls
{
    /// <summary>
    /// Interaction logic for ExpirationCountDownView.xaml
    /// </summary>
    public partial class ExpirationCountDownView
    {
        /// <summary>
        /// The default is the UtcNow value read once when the class is first initialised. Every
        /// change calls OnTargetDateChanged, which restarts the countdown.
        /// </summary>
        public static readonly DependencyProperty TargetDateProperty = DependencyProperty.Register(nameof(TargetDate), typeof(DateTime), typeof(ExpirationCountDownView),
                                                                      new PropertyMetadata(DateTime.UtcNow, OnTargetDateChanged));

        public static readonly DependencyProperty TimerCompletedProperty = DependencyProperty.Register(nameof(TimerCompleted), typeof(Boolean), typeof(ExpirationCountDownView),
                                                                          new PropertyMetadata(false));

        public DateTime TargetDate
        {
            get => (DateTime)GetValue(TargetDateProperty);
            set => SetValue(TargetDateProperty, value);
        }

        /// <summary>
        /// The setter is private, so only this class sets it. Setting true also raises
        /// TimerCompletedEvent, while setting false, on restart or reset, raises nothing.
        /// </summary>
        public bool TimerCompleted
        {
            get => (bool)GetValue(TimerCompletedProperty);
            private set
            {
                SetValue(TimerCompletedProperty, value);
                if (value) TimerCompletedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TimerCompletedEvent;

        /// <summary>
        /// A DispatcherTimer ticks on the UI dispatcher thread, so Timer_Tick can update the text
        /// blocks directly.
        /// </summary>
        private readonly DispatcherTimer timer;
        private bool daysVisible;
        private bool hoursVisible;
        private bool minutesVisible;

        /// <summary>
        /// Records the visibility chosen in UpdateCountdown, where each smaller unit reads the flag
        /// of the unit above it.
        /// </summary>
        public bool IsDaysVisible
        {
            get => daysVisible;
            private set => daysVisible = value;
        }

        public bool IsHoursVisible
        {
            get => hoursVisible;
            private set => hoursVisible = value;
        }

        public bool IsMinutesVisible
        {
            get => minutesVisible;
            private set => minutesVisible = value;
        }

        /// <summary>
        /// The timer is wired here but only started by UpdateTimerState, once TargetDate is set to
        /// a future time.
        /// </summary>
        public ExpirationCountDownView()
        {
            InitializeComponent();

            // Initialize the timer (but don't start it yet)
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            timer.Tick += Timer_Tick;
        }

        private static void OnTargetDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
           => (d as ExpirationCountDownView)?.UpdateTimerState();

        /// <summary>
        /// Stopping first keeps one timer running across repeated changes, and completion is
        /// cleared before the new target is checked. A future target gets an immediate
        /// UpdateCountdown, so the blocks fill in at once rather than a second later.
        /// </summary>
        private void UpdateTimerState()
        {
            timer?.Stop();
            TimerCompleted = false;
            if (this.TargetDate > DateTime.UtcNow)
            {
                timer?.Start();
                UpdateCountdown(); // force UI update immediately
                return;
            }

            // A target at or before now hides the whole counter without raising
            // TimerCompletedEvent.
            this.CounterGrid.Visibility = Visibility.Collapsed;
        }


        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateCountdown();
        }

        private void UpdateCountdown()
        {

            TimeSpan timeRemaining = TargetDate - DateTime.UtcNow;
            // A unit is hidden only if it is zero and every larger unit is hidden. So 0d 0h 5m 12s
            // shows only minutes and seconds, while 2d 0h 0m 3s keeps every block visible.
            if (timeRemaining.Days == 0)
            {
                IsDaysVisible = false;
                DayBlock.Visibility = Visibility.Collapsed;
                DaySeperator.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsDaysVisible = true;
                DayBlock.Visibility = Visibility.Visible;
                DaySeperator.Visibility = Visibility.Visible;
            }
            if (timeRemaining.Hours == 0 && !IsDaysVisible)
            {
                IsHoursVisible = false;
                HourBlock.Visibility = Visibility.Collapsed;
                HourSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsHoursVisible = true;
                HourBlock.Visibility = Visibility.Visible;
                HourSeparator.Visibility = Visibility.Visible;
            }
            if (timeRemaining.Minutes == 0 && !IsHoursVisible)
            {
                IsMinutesVisible = false;
                MinuteBlock.Visibility = Visibility.Collapsed;
                MinuteSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsMinutesVisible = true;
                MinuteBlock.Visibility = Visibility.Visible;
                MinuteSeparator.Visibility = Visibility.Visible;
            }
            // The grid collapses only when every unit, seconds included, is zero.
            if (timeRemaining.Seconds == 0 && !IsMinutesVisible)
            {
                CounterGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                CounterGrid.Visibility = Visibility.Visible;
            }

            // At zero or below, ticking stops and TimerCompleted is set, which raises
            // TimerCompletedEvent. The hour, minute and second blocks are then blanked with "--".
            if (timeRemaining.TotalSeconds <= 0)
            {
                timer?.Stop();
                TimerCompleted = true;
                HoursTextBlock.Text = "--";
                MinutesTextBlock.Text = "--";
                SecondsTextBlock.Text = "--";
            }
            else
            {
                // Days uses the floored total, so 2.75 days shows "2". The other blocks use the
                // 0–23 or 0–59 components padded to two digits, formatted with the invariant
                // culture.
                DaysTextBlock.Text = Math.Floor(timeRemaining.TotalDays).ToString("F0", CultureInfo.InvariantCulture);
                HoursTextBlock.Text = timeRemaining.Hours.ToString("00", CultureInfo.InvariantCulture);
                MinutesTextBlock.Text = timeRemaining.Minutes.ToString("00", CultureInfo.InvariantCulture);
                SecondsTextBlock.Text = timeRemaining.Seconds.ToString("00", CultureInfo.InvariantCulture);
            }
        }

        public void StopTimer() => timer?.Stop();

        /// <summary>
        /// Blanks the blocks and clears TimerCompleted without raising the event. In this code the
        /// timer starts again only when TargetDate changes.
        /// </summary>
        public void ResetTimer()
        {
            timer?.Stop();
            HoursTextBlock.Text = "--";
            MinutesTextBlock.Text = "--";
            SecondsTextBlock.Text = "--";
            TimerCompleted = false;
        }
    }
}
