/*
 * Turns on-access scanning on or off synchronously; neither call returns a result.
 */
namespace Calvotor.Abstractions.OnAccessScan;

public interface IOnAccessScanControls
{
    void Enable();

    void Disable();
}
