/*
 * Exposes quarantined threats, a scanned-file count and elapsed time with change notification;
 * being IDisposable, its holder must dispose it.
 */
using System;
using System.ComponentModel;
using Foundation.Common.Collections;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    public interface ICurrentScansAggregatedInfo : INotifyPropertyChanged, IDisposable
    {
        IObservableReadOnlyCollection<IQuarantinedItem> QuarantinedThreats { get; }

        long FilesScannedCount { get; }

        TimeSpan ElapsedTime { get; }
    }
}
