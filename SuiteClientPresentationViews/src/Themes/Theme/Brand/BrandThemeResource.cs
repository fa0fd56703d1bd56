/*
 * Lists two XAML resource URIs, built with the inherited BuildUri, for a module resource: general
 * resources first, then custom.
 */
namespace Suite.Client.Presentation.Views.Themes.Theme.Brand;

using System;
using Foundation.Sdk.Presentation.Resources;

internal sealed class BrandThemeResource : PresentationModuleResource
{
    private static Uri[] GetMappingsUris()
    {
        return new Uri[]{
            BuildUri("Resources.xaml"),
            BuildUri("Custom/Resources.xaml")
        };
    }
}
