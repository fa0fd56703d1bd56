namespace Foundation.Tracking.AuraPlatform.Internal
{
    internal static class Constants
    {
        /// <summary>
        /// The name events target this backend by.
        /// </summary>
        public const string BackendName = AuraPlatformDefs.Target;
    }
}
