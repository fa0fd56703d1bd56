namespace Calvotor.Aura.UsbManager
{
    /// <summary>
    /// Starts and stops the engine's USB monitoring with the engine.
    /// </summary>
    internal interface IUSBScanManagerInternal
    {
        void InitializeUSBScanner();

        void UninitializeUSBScanner();
    }
}
