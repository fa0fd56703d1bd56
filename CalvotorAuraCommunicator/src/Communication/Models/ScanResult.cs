namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// The answer the scan callback gives the on-access driver for a file access.
    /// </summary>
    public enum ScanResult : int
    {
        AccessGranted,
        AccessDenied,
        RequestPermission,
        RequestPermissionNotScanned
    }
}
