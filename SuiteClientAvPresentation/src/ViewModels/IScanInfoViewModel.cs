/*
 * Read-only scan statistics: 64-bit discovered, scanned and threat counts, a start time with
 * offset, two file-name strings and the elapsed time.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanInfoViewModel : IViewModel
    {
        long FilesDiscoveredCount { get; }

        long FilesScannedCount { get; }

        long ThreatsFound { get; }

        DateTimeOffset StartedAt { get; }

        string LastScannedFile { get; }

        string OneOfScanningFile { get; }

        TimeSpan ElapsedTime { get; }
    }
}
