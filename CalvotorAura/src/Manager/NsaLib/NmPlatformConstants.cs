namespace Calvotor.Aura.Manager.NsaLib
{
    /// <summary>
    /// Windows service names of the engine's drivers and on-access service.
    /// </summary>
    internal static class NmPlatformConstants
    {
        /// <summary>
        /// The file system minifilter the on-access scan runs through.
        /// </summary>
        public const string MiniFilterDriverName = "AuFSProcDrv";

        /// <summary>
        /// The activity monitor driver of the on-access protection.
        /// </summary>
        public const string OnAccessSecurityDriverName = "AuActMonDrv";

        /// <summary>
        /// The engine's protected on-access service.
        /// </summary>
        public const string OnAccessSvcName = "AuWatchDogService";

        /// <summary>
        /// The early-launch antimalware driver that lets the service run protected.
        /// </summary>
        public const string ElamPplDriverName = "AuSecPPLElm";
    }
}
