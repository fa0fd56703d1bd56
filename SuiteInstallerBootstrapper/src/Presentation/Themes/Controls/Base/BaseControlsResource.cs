/*
 * Groups the base styles for Button, ListBox, ProgressBar and ScrollViewer into one module
 * resource by passing their XAML URIs to the base constructor.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Installer.Bootstrapper.Presentation.Themes.Controls.Base
{
    internal sealed class BaseControlsResource : PresentationModuleResource
    {
        public BaseControlsResource() : base(GetSources())
        {

        }
        /// <summary>
        /// Must be static because it runs as the base constructor argument; BuildUri turns each
        /// relative path into a URI.
        /// </summary>
        private static Uri[] GetSources()
        {
            return new[] {
                PresentationModuleResource.BuildUri("Themes/Controls/Base/Button.xaml"),
                PresentationModuleResource.BuildUri("Themes/Controls/Base/ListBox.xaml"),
                PresentationModuleResource.BuildUri("Themes/Controls/Base/ProgressBar.xaml"),
                PresentationModuleResource.BuildUri("Themes/Controls/Base/ScrollViewer.xaml")
            };
        }
    }
}
