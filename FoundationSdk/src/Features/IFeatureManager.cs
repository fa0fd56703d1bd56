/*
 * Answers whether a feature is enabled and exposes a FeatureChanged event for subscribers.
 */
using System;

namespace Foundation.Sdk.Features
{
    public interface IFeatureManager
    {
        event EventHandler<FeatureChangedEventArgs> FeatureChanged;
        bool IsFeatureEnabled(FeatureKey featureKey);
    }
}
