/*
 * Re-runs the engine update on a timer that measures each period from the end of the last update.
 * The timer stops when an update starts and restarts when one is cancelled, fails or completes.
 * When the timer elapses, it requests a new update with a fixed internal reason. The timer first
 * starts only after an update has ended. Dispose detaches the event handlers and then disposes the
 * timer.
 */
using System;
using System.Threading;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Debugging;
using Foundation.Common.Extensions;
using Foundation.Composition;

namespace Suite.Service.Av.Internal
{
    internal sealed class PeriodicUpdateService : IContainerScopeService, IDisposable
    {
        private static readonly Reason Reason = new Reason("Periodic engine update", Reason.ReasonTrigger.Internal);

        private static readonly TimeSpan DefaultPeriod = TimeSpan.FromHours(4);

        private readonly IEngineUpdater _engineUpdater;
        private readonly IEngineUpdaterControls _engineUpdaterControls;
        private readonly Timer _periodTimer;
        private bool _isDisposed;

        public PeriodicUpdateService([NotNull] IEngineUpdater engineUpdater, [NotNull] IEngineUpdaterControls engineUpdaterControls)
        {
            Check.NotNull(engineUpdater, nameof(engineUpdater));
            Check.NotNull(engineUpdaterControls, nameof(engineUpdaterControls));

            _engineUpdater = engineUpdater;
            _engineUpdaterControls = engineUpdaterControls;
            // The constructor that takes only a callback leaves the timer disabled, so nothing
            // fires until StartTimer runs.
            _periodTimer = new Timer(OnPeriodElapsed);
        }

        public void Initialize()
        {
            _engineUpdater.UpdateStarted += OnUpdateStarted;
            _engineUpdater.UpdateCanceled += OnUpdateEnded;
            _engineUpdater.UpdateFailed += OnUpdateEnded;
            _engineUpdater.UpdateCompleted += OnUpdateEnded;
        }

        private static TimeSpan GetDelay()
        {
            // The period comes from a configured value in milliseconds. For example, 60000 gives
            // one minute, and zero or a negative value falls back to four hours. The value is read
            // again on every restart.
            var periodMilliseconds = ((QuirkContainer)Quirks.Instance)["suite.av.engine-update-period-ms"].Get<int>("Engine update period in milliseconds").Value;
            return periodMilliseconds > 0 ? TimeSpan.FromMilliseconds(periodMilliseconds) : DefaultPeriod;
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;

                _engineUpdater.UpdateStarted -= OnUpdateStarted;
                _engineUpdater.UpdateCanceled -= OnUpdateEnded;
                _engineUpdater.UpdateFailed -= OnUpdateEnded;
                _engineUpdater.UpdateCompleted -= OnUpdateEnded;

                // Handlers are detached first, so later update events no longer reach a timer that
                // is being disposed.
                _periodTimer.DisposeAndWait();
            }
        }

        private void StartTimer()
        {
            var delay = GetDelay();
            // The same delay is used as due time and as period, so the update repeats at that
            // interval until an update starts.
            _periodTimer.Change(delay, delay);
        }

        private void StopTimer()
        {
            _periodTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void OnUpdateStarted(object sender, ValueEventArgs<Reason> args)
        {
            StopTimer();
        }

        private void OnUpdateEnded(object sender, EventArgs args)
        {
            // Every way an update can end restarts the full delay from now.
            StartTimer();
        }

        private void OnPeriodElapsed(object state)
        {
            // Timer callbacks run on thread-pool threads.
            _engineUpdaterControls.UpdateAsync(Reason);
        }
    }
}
