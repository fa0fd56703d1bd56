/*
 * Exposes the on-access setting state and its pause details, each with a change event without
 * data; Enable, Disable and Pause equal Enabled, Disabled and Paused.
 */
using System;

namespace Calvotor.Abstractions.OnAccessScan;

public interface IOnAccessScanSettingProvider
{
    #region Events

    event EventHandler StateChanged;

    event EventHandler PausedInfoChanged;

    #endregion

    #region Properties

    AvOnAccessScanSettingState State { get; }

    AvOnAccessScanPausedInfo PausedInfo { get; }

    #endregion
}
