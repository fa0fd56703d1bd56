using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// A WireGuard session with a backend: authenticate opens it, then it is renewed every
    /// StatusPollingInterval until disposed; disposing ends it. A failed renewal raises Error.
    /// </summary>
    internal abstract class WireguardSessionProviderBase : IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Dispose waits at most this long for the session to end, then carries on.
        /// </summary>
        private static readonly TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(10);
        private readonly object sync = new object();
        private Timer updateTimer;
        private bool authenticated;
        private bool disposed;

        public event ErrorEventHandler Error;

        internal abstract WireGuardConfiguration ServerConfiguration { get; }

        /// <summary>
        /// How often the session is renewed; zero or less stops renewing.
        /// </summary>
        protected TimeSpan StatusPollingInterval { get; set; }

        internal abstract string CreateConfig();

        public async Task AuthenticateAsync(CancellationToken cancellationToken)
        {
            await OnAuthenticateAsync(cancellationToken).ConfigureAwait(false);

            // A provider disposed while authenticating stays unauthenticated and schedules no
            // renewal.
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                authenticated = true;
                ScheduleUpdate();
            }
        }

        public void Dispose()
        {
            bool endSession;

            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                // Only an authenticated session is ended; the disconnect runs outside the lock.
                endSession = authenticated;
                updateTimer?.Dispose();
                updateTimer = null;
            }

            if (endSession)
            {
                try
                {
                    // A disconnect failure arrives as AggregateException and is only logged; a
                    // timeout returns without throwing.
                    OnDisconnectAsync(CancellationToken.None).Wait(DisconnectTimeout);
                }
                catch (AggregateException exception)
                {
                    Logger.Warn(exception.InnerException, "Ending the WireGuard session failed.");
                }
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected abstract Task OnAuthenticateAsync(CancellationToken cancellationToken);

        protected abstract Task OnUpdateAsync();

        protected abstract Task OnDisconnectAsync(CancellationToken cancellationToken);

        private void ScheduleUpdate()
        {
            if (StatusPollingInterval > TimeSpan.Zero)
            {
                updateTimer?.Dispose();
                // One-shot timer: each renewal is scheduled only after the previous one succeeded,
                // so a failed renewal stops renewing.
                updateTimer = new Timer(_ => UpdateAsync(), null, StatusPollingInterval, Timeout.InfiniteTimeSpan);
            }
        }

        private async void UpdateAsync()
        {
            try
            {
                await OnUpdateAsync().ConfigureAwait(false);

                lock (sync)
                {
                    // A renewal finishing after Dispose does not schedule another.
                    if (!disposed)
                    {
                        ScheduleUpdate();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Renewing the WireGuard session failed.");
                Error?.Invoke(this, new ErrorEventArgs(exception));
            }
        }
    }

    internal static class WireguardSessionFactory
    {
        /// <summary>
        /// The session provider for an attempt; only partner attempts have one.
        /// </summary>
        public static WireguardSessionProviderBase Create(WireGuardConnectionConfigurationBase connectionAttemptInfo)
        {
            return connectionAttemptInfo switch
            {
                WireGuardPartnerConnectionConfiguration partner => new WireguardPartnerSessionProvider(partner),
                _ => throw new NotSupportedException($"No WireGuard session for {connectionAttemptInfo?.GetType().Name}.")
            };
        }
    }
}
