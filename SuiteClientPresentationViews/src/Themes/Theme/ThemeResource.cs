/*
 * Lists four XAML resource URIs, built with the inherited BuildUri, in order: common, animations,
 * styles, then the custom resources file.
 */
namespace Suite.Client.Presentation.Views.Themes.Theme;

using System;
using Foundation.Sdk.Presentation.Resources;

internal sealed class ThemeResource : PresentationModuleResource
{
    private static Uri[] GetMappingsUris()
    {
        return new Uri[]{
            BuildUri("Common.xaml"),
            BuildUri("Animations.xaml"),
            BuildUri("Styles.xaml"),
            BuildUri("Custom/Resources.xaml")
        };
    }
}
