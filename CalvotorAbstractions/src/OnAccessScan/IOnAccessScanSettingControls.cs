/*
 * Changes the on-access setting asynchronously: off for a given TimeSpan, or back on.
 */
using System;
using System.Threading.Tasks;

namespace Calvotor.Abstractions.OnAccessScan;

public interface IOnAccessScanSettingControls
{
    #region Methods

    Task DisableForAsync(TimeSpan duration);

    Task EnableAsync();

    #endregion
}
