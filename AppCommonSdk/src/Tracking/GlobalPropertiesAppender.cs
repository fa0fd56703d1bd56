/*
 * Registers fixed product details as global properties on the shared appender. The constructor
 * only captures dependencies; nothing is published until Initialize runs, and the values are read
 * at that moment, so later changes to product or build are not picked up.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Tracking.Distribution.Events;

using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Foundation.Common.Data;

#nullable enable
namespace App.Common.Sdk.Tracking
{
internal sealed class GlobalPropertiesAppender : IContainerScopeService
{
    private readonly IProductInstance _product;
    private readonly IGlobalPropertyAppender _globalPropertyAppender;
    private readonly IValueProvider<int> _appBuildValueProvider;

    public GlobalPropertiesAppender(
        [NotNull] IProductInstance product,
        [NotNull] IGlobalPropertyAppender globalPropertyAppender,
        [NotNull] IAppBuildProviderFactory appBuildProviderFactory)
    {
        product.CheckNotNull(nameof(product));
        globalPropertyAppender.CheckNotNull(nameof(globalPropertyAppender));
        appBuildProviderFactory.CheckNotNull(nameof(appBuildProviderFactory));

        _product = product;
        _globalPropertyAppender = globalPropertyAppender;
        // The provider itself is kept, not its value, so the build number is read only when
        // Initialize runs.
        _appBuildValueProvider = appBuildProviderFactory.AppBuildValueProvider;
    }

    public void Initialize()
    {
        _globalPropertyAppender.AddGlobalProperty("product_version", _product.Version.ToString(3));
        _globalPropertyAppender.AddGlobalProperty("partner_name", _product.AlternativeCanonicalName + "_partner");
        _globalPropertyAppender.AddGlobalProperty("product_channel", _product.Channel.Value);
        // The interpolation embeds only a constant, so the value is always the literal
        // Windows/csharp.
        _globalPropertyAppender.AddGlobalProperty("product_build_system", $"Windows{"/csharp"}");
        _globalPropertyAppender.AddGlobalProperty("product_build", _appBuildValueProvider.Value);
    }
}
}
