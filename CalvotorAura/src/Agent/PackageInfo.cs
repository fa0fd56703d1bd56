namespace Calvotor.Aura.Agent
{
    /// <summary>
    /// Names of the engine's packages on the update server.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// The engine itself; its installed version is the one of the engine's MSI.
        /// </summary>
        public const string CorePackageName = "AuraEngine";
    }
}
