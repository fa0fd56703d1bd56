/*
 * Exposes scan lifecycle events; all but Completed use ScanEventArgs, while Completed carries
 * CompletedScanEventArgs.
 */
using System;

namespace Suite.Client.Av
{
    public interface IScanEvents
    {
        event EventHandler<ScanEventArgs> Started;

        event EventHandler<ScanEventArgs> Paused;

        event EventHandler<ScanEventArgs> Resumed;

        event EventHandler<ScanEventArgs> Canceled;

        event EventHandler<CompletedScanEventArgs> Completed;
    }
}
