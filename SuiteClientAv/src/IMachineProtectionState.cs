/*
 * Exposes one read-only flag telling whether a full scan has completed.
 */
namespace Suite.Client.Av
{
    public interface IMachineProtectionState
    {
        bool FullScanCompleted { get; }
    }
}
