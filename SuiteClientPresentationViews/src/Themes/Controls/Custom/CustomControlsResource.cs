using Foundation.Sdk.Presentation.Resources;

namespace Suite.Client.Presentation.Views.Themes.Controls.Custom
{
    /// <summary>
    /// The custom controls' dictionaries; the setting control's styles are merged by the base
    /// controls resource, so this one adds none of its own.
    /// </summary>
    sealed class CustomControlsResource : PresentationModuleResource
    {
    }
}
