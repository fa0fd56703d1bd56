/*
 * Exposes one event, ProcessTerminated, carrying ProcessTerminatedEventArgs to ransomware scanner
 * listeners.
 */
using System;

namespace Calvotor.Abstractions.RansomwareScan;

#region Interfaces

public interface IRansomwareScannerEvents
{
    #region Events

    event EventHandler<ProcessTerminatedEventArgs> ProcessTerminated;

    #endregion
}

#endregion
