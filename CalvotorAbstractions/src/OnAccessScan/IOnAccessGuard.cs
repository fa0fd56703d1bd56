/*
 * Reports whether on-access scanning can be enabled and, through AvOnAccessDisabledReason, why it
 * cannot; each value has its own change event without data.
 */
using System;

namespace Calvotor.Abstractions.OnAccessScan;

public interface IOnAccessGuard
{
    #region Events

    event EventHandler CanEnableChanged;

    event EventHandler DisabledReasonChanged;

    #endregion

    #region Properties

    bool CanEnable { get; }

    AvOnAccessDisabledReason DisabledReason { get; }

    #endregion
}
