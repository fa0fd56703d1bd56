/*
 * Declares an on-demand scanner that exposes its items collection, raises events as files are
 * scanned, and supports pausing, resuming, asynchronous cancellation and waiting for completion,
 * with IsPaused and IsCancelled reporting that control state.
 */
using System;
using System.Threading.Tasks;
using Calvotor.Abstractions.Scanner;
using Calvotor.Scanner.OnDemandScan.CatalogCollection;

namespace Calvotor.Scanner.OnDemandScan
{
    public interface IOnDemandScanner : IScannerEventsSource, IDisposable
    {
        event EventHandler<FileScanningChangedEventArgs>? FileScanningChanged;
        event EventHandler<FileScanEventArgs>? FileScanned;

        IOnDemandScannerItemsCollection ScanItemsCollection { get; }

        bool IsPaused { get; }
        bool IsCancelled { get; }

        Task CancelAsync();
        Task WaitForCompleteAsync();
        void Pause();
        void Resume();
    }
}
