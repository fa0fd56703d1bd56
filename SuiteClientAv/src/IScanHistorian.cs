/*
 * Exposes read-only totals of resolved threats and scanned files, plus the last manual and last
 * overall scan dates.
 */
using System;

namespace Suite.Client.Av
{
    public interface IScanHistorian
    {
        long ThreatsResolvedCount { get; }

        long FilesScannedCount { get; }

        DateTimeOffset LastManualScanDate { get; }

        DateTimeOffset LastScanDate { get; }
    }
}
