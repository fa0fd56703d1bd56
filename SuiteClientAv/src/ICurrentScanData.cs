/*
 * Describes one running scan with change notification: its reason and progress, file and threat
 * counters, two scanned-file names, start, elapsed and estimated times, and an observable list of
 * threats quarantined so far.
 */
using System;
using System.ComponentModel;
using Foundation.Common;
using Foundation.Common.Collections;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    public interface ICurrentScanData : INotifyPropertyChanged
    {
        Reason Reason { get; }

        Percentage Progress { get; }

        long FilesDiscoveredCount { get; }

        long FilesScannedCount { get; }

        string LastScannedFile { get; }

        string OneOfScanningFile { get; }

        long ThreatsFound { get; }

        DateTimeOffset StartedAt { get; }

        TimeSpan ElapsedTime { get; }

        TimeSpan EstimatedTime { get; }

        IObservableReadOnlyCollection<IQuarantinedItem> QuarantinedThreats { get; }
    }
}
