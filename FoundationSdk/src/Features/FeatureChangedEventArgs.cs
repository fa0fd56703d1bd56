/*
 * Carries a feature key and whether that feature is now enabled, as the payload for a
 * feature-changed event.
 */
using System;

namespace Foundation.Sdk.Features {
    public class FeatureChangedEventArgs : EventArgs {
        public FeatureChangedEventArgs(FeatureKey featureKey, bool isFeatureEnabled) {
            FeatureKey = featureKey;
            IsFeatureEnabled = isFeatureEnabled;
        }

        public FeatureKey FeatureKey { get; }
        public bool IsFeatureEnabled { get; }
    }
}
