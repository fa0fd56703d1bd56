/*
 * Exposes the on-demand scan state; StateChanged wraps it in ValueEventArgs, and NotRunning and
 * Completed both equal Inactive.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.OnDemandScan;

public interface IOnDemandScanStateProvider
{
    #region Events

    event EventHandler<ValueEventArgs<AvOnDemandScanState>> StateChanged;

    #endregion

    #region Properties

    AvOnDemandScanState State { get; }

    #endregion
}
