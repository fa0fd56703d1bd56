/*
 * Exposes the on-access scan state; StateChanged carries no data, and Protecting equals Enabled.
 */
using System;

namespace Calvotor.Abstractions.OnAccessScan;

public interface IOnAccessScanStateProvider
{
    #region Events

    event EventHandler StateChanged;

    #endregion

    #region Properties

    AvOnAccessScanState State { get; }

    #endregion
}
