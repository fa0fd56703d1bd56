/*
 * Starts and stops USB monitoring; only the start returns a Task to await.
 */
using System.Threading.Tasks;

namespace Calvotor.Abstractions.OnUsbScan;

public interface IOnUSBScanControls
{
    #region Methods

    Task StartUSBMonitoringAsync();

    void StopUSBMonitoringAsync();

    #endregion
}
