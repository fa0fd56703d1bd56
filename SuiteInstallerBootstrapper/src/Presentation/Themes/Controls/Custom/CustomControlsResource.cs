/*
 * Groups the custom control styles for CompositeText, ToggleSwitch and HeaderButton into one
 * module resource by handing their XAML URIs to the base constructor.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Installer.Bootstrapper.Presentation.Themes.Controls.Custom
{
    internal sealed class CustomControlsResource : PresentationModuleResource
    {
        public CustomControlsResource() : base(GetSources())
        {

        }
        private static Uri[] GetSources()
        {
            return new[] {
                PresentationModuleResource.BuildUri("Themes/Controls/Custom/CompositeText.xaml"),
                PresentationModuleResource.BuildUri("Themes/Controls/Custom/ToggleSwitch.xaml"),
                PresentationModuleResource.BuildUri("Themes/Controls/Custom/HeaderButton.xaml")
            };
        }
    }
}
