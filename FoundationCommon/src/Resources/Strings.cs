namespace Foundation.Common.Resources
{
    /// <summary>
    /// Texts of log messages shared by the applications.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// {0}: the feature key; {1}: whether it is enabled.
        /// </summary>
        public const string IsFeatureEnabled = "Feature '{0}' is enabled: {1}";

        /// <summary>
        /// {0}: the feature key.
        /// </summary>
        public const string CannotDetectFeature = "Cannot detect whether feature '{0}' is enabled";
    }
}
