/*
 * Raises a refresh-session event from RefreshAuthToken no more than once per four minutes, and
 * separately treats a token as expired two minutes before its recorded end. Initialize turns the
 * trigger on and Cleanup turns it off. While it is off, RefreshAuthToken returns without doing
 * anything. The last time the event fired is the state shared between calls.
 */
using System;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common.Time;

namespace Suite.Service.Account.Auth
{
    internal sealed class RefreshAuthSessionBySessionExpiredCheckTrigger
        : IRefreshAuthSessionTrigger,
            IAuthTokenExpirationChecker
    {
        /// <summary>
        /// Throttle window: if the event fires at 10:00, a call at 10:03 returns early and a call
        /// at 10:04 fires, since four minutes is not less than the interval.
        /// </summary>
        private static readonly TimeSpan SessionExpiredCheckInterval = TimeSpan.FromMinutes(4);

        private readonly IAuthTokenDetailsProvider authTokenDetailsProvider;
        private readonly ICalendarTimeService calendarTimeService;
        private readonly object           syncRoot = new();

        private bool     isStarted;
        /// <summary>
        /// MinValue makes the first RefreshAuthToken after Initialize always fire, because now
        /// minus MinValue is far past four minutes.
        /// </summary>
        private DateTime lastSessionExpiredCheck = DateTime.MinValue;
        
        public event EventHandler<RefreshAuthSessionTriggerEventArgs>? TriggerRefreshAuthSession;

        public RefreshAuthSessionBySessionExpiredCheckTrigger(
            IAuthTokenDetailsProvider tokenDetailsProvider,
            ICalendarTimeService      calendarTimeService
        )
        {
            Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));

            authTokenDetailsProvider = tokenDetailsProvider;
            this.calendarTimeService = calendarTimeService;
        }

        public void Initialize()
        {
            lock (syncRoot)
            {
                if (isStarted)
                {
                    return;
                }

                isStarted = true;
            }
        }

        public void Cleanup()
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }

                isStarted = false;
            }
        }

        public bool IsAuthTokenExpired(IAuthToken token)
        {
            // Two-minute safety margin: a token valid until 12:00 counts as expired from just
            // after 11:58, so a refresh can start before the token actually lapses.
            var tokenValidTo = new DateTimeOffset(authTokenDetailsProvider.GetValidTo(token)).AddMinutes(-2);
            return calendarTimeService.GetCurrentUtc() > tokenValidTo;
        }

        public void RefreshAuthToken()
        {
            var now = DateTime.UtcNow;

            if (!isStarted || now - lastSessionExpiredCheck < SessionExpiredCheckInterval)
            {
                return;
            }

            lock (syncRoot)
            {
                // The timestamp is stamped before the event is raised, so a call made by a handler
                // falls inside the window and returns early.
                lastSessionExpiredCheck = now;
            }

            // Raised outside the lock; with no subscribers nothing happens, though the check time
            // is still recorded.
            TriggerRefreshAuthSession?.Invoke(this, new RefreshAuthSessionTriggerEventArgs(RefreshAuthSessionTriggerReason.ExpirationCheck));
        }
    }
}
