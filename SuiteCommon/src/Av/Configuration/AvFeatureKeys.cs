using Foundation.Sdk.Features;

namespace Suite.Common.Av.Configuration
{
    /// <summary>
    /// Keys of the antivirus features; each key is its field's name.
    /// </summary>
    public static class AvFeatureKeys
    {
        /// <summary>
        /// The antivirus as a whole.
        /// </summary>
        public static readonly FeatureKey Av = (FeatureKey)nameof(Av);
    }
}
