using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Sdk;

namespace App.Common.Sdk.Tracking
{
    /// <summary>
    /// The app's build number is the product's release number.
    /// </summary>
    internal sealed class AppBuildProviderFactory : IAppBuildProviderFactory
    {
        public AppBuildProviderFactory(IProductInstance productInstance)
        {
            Check.NotNull(productInstance, nameof(productInstance));

            // Release is read once, at construction; the provider keeps returning that number.
            AppBuildValueProvider = Valuable.CreateReadOnly(productInstance.Release);
        }

        public IValueProvider<int> AppBuildValueProvider { get; }
    }
}
