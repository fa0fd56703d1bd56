/*
 * Internal contract that hands out one provider yielding the app build as an integer.
 */
using Foundation.Common.Data;

namespace App.Common.Sdk.Tracking
{
    internal interface IAppBuildProviderFactory
    {
        IValueProvider<int> AppBuildValueProvider { get; }
    }
}
