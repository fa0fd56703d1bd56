using System;
using Foundation.Annotations;
using Foundation.Common.Time;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Where a section came from, as its custom data records it.
    /// </summary>
    public enum SectionSource
    {
        Embedded,
        Quirked,
        LastSectionCache,
    }

    /// <summary>
    ///     • Reads and writes the entries the discovery keeps in a section's custom data: its source,
    ///       whether it came through a substituted certificate, when it was fetched and when it expires.
    ///       Times are kept as UTC ticks so the data serializes as plain values.
    /// </summary>
    public static class SectionCustomDataExtensions
    {
        private const string SourceKey = "source";
        private const string InTunnelKey = "in_tunnel";
        private const string FetchedTimeKey = "fetched_time";
        private const string ExpirationKey = "expiration";

        public static void SetSource([NotNull] this SectionCustomData customData, [NotNull] string source)
        {
            Check.NotNull(customData, nameof(customData));
            Check.NotNull(source, nameof(source));

            customData.SetCustomData(SourceKey, source);
        }

        public static bool TryGetSource([NotNull] this SectionCustomData customData, out string? source)
        {
            Check.NotNull(customData, nameof(customData));

            source = customData.TryGetCustomData(SourceKey, out var value) ? value as string : null;

            return source != null;
        }

        public static void SetInTunnel([NotNull] this SectionCustomData customData, bool inTunnel)
        {
            Check.NotNull(customData, nameof(customData));

            customData.SetCustomData(InTunnelKey, inTunnel);
        }

        public static bool IsInTunnel([NotNull] this SectionCustomData customData)
        {
            Check.NotNull(customData, nameof(customData));

            return customData.TryGetCustomData(InTunnelKey, out var value) && value is true;
        }

        public static void SetFetchedTime([NotNull] this SectionCustomData customData, DateTimeOffset fetchedTime)
        {
            Check.NotNull(customData, nameof(customData));

            customData.SetCustomData(FetchedTimeKey, fetchedTime.UtcTicks);
        }

        public static bool TryGetFetchedTime([NotNull] this SectionCustomData customData, out DateTimeOffset fetchedTime)
        {
            return TryGetTime(customData, FetchedTimeKey, out fetchedTime);
        }

        public static void SetExpiration([NotNull] this SectionCustomData customData, DateTimeOffset expiration)
        {
            Check.NotNull(customData, nameof(customData));

            customData.SetCustomData(ExpirationKey, expiration.UtcTicks);
        }

        /// <summary>
        ///     • A section with no expiration (embedded, quirked or never fetched) counts as expired, so
        ///       it is asked for again.
        /// </summary>
        public static bool IsExpired([NotNull] this SectionCustomData customData, [NotNull] ICalendarTimeService calendarTimeService)
        {
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));

            return !TryGetTime(customData, ExpirationKey, out var expiration) || calendarTimeService.GetCurrent() >= expiration;
        }

        private static bool TryGetTime(SectionCustomData customData, string key, out DateTimeOffset time)
        {
            Check.NotNull(customData, nameof(customData));

            if (customData.TryGetCustomData(key, out var value) && value is long ticks)
            {
                time = new DateTimeOffset(ticks, TimeSpan.Zero);
                return true;
            }

            time = default;
            return false;
        }
    }
}
