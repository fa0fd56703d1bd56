namespace Suite.Client.Av
{
    using System;
    using Foundation.Common;

    /// <summary>
    /// The client's snapshot of one running scan, taken from the service's scan progress callback.
    /// </summary>
    public sealed record CurrentScanInfo
    {
        /// <summary>
        /// Empty until the first callback arrives, which tells readers that no scan is known yet.
        /// </summary>
        public Guid Id { get; init; }

        public Reason Reason { get; init; } = Reason.Empty;

        public Percentage Progress { get; init; }

        public long FilesScannedCount { get; init; }

        public long ThreatsFound { get; init; }

        public string LastScannedFile { get; init; } = string.Empty;

        public string OneOfScanningFile { get; init; } = string.Empty;

        public DateTimeOffset StartedAt { get; init; }

        public TimeSpan ElapsedTime { get; init; }

        public TimeSpan EstimatedTime { get; init; }
    }
}
