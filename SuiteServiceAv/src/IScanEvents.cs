using System;
using Foundation.Common;

namespace Suite.Service.Av;

/// <summary>
/// Scan lifecycle notices, each carrying the scan they are about.
/// </summary>
public interface IScanEvents
{
    event EventHandler<ValueEventArgs<ScanInfo>> Started;

    event EventHandler<ValueEventArgs<ScanInfo>> Paused;

    event EventHandler<ValueEventArgs<ScanInfo>> Resumed;

    event EventHandler<ValueEventArgs<ScanInfo>> Completed;

    event EventHandler<ValueEventArgs<ScanInfo>> Canceled;
}
