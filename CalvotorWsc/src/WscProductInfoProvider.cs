using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Sdk;

namespace Calvotor.Wsc;

/// <summary>
/// What the product registers under in the Security Center: its name and the program the Security
/// Center starts to fix the product's state.
/// </summary>
internal sealed class WscProductInfoProvider : IWscProductInfoProvider
{
    private readonly IProductInstance _productInstance;
    private readonly ILocationsProvider _locationsProvider;

    public WscProductInfoProvider(IProductInstance productInstance, ILocationsProvider locationsProvider)
    {
        Check.NotNull(productInstance, nameof(productInstance));
        Check.NotNull(locationsProvider, nameof(locationsProvider));

        _productInstance = productInstance;
        _locationsProvider = locationsProvider;
    }

    public string ProductName => _productInstance.ProductName;

    public string RemediationPath => _locationsProvider.RemediationPath;
}
