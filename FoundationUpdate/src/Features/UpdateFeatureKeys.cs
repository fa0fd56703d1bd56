using Foundation.Sdk.Features;

namespace Foundation.Update.Features
{
    /// <summary>
    /// The update's feature keys.
    /// </summary>
    public static class UpdateFeatureKeys
    {
        /// <summary>
        /// The updater logs each step in detail.
        /// </summary>
        public static FeatureKey UpdateTrace => "UpdateTrace";
    }
}
