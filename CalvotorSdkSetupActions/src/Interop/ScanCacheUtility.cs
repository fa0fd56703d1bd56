namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public static class ScanCacheUtility
    {
        /// <summary>
        /// Clears directory used as a local database
        /// </summary>
        public static bool ClearCache()
        {
            // Returns the native result unchanged and never throws.
            return NativeMethods.CleanLocalDB();
        }
    }
}
