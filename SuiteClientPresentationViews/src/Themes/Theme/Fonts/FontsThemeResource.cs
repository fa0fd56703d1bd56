namespace Suite.Client.Presentation.Views.Themes.Theme.Fonts;

using Foundation.Sdk.Presentation.Resources;

/// <summary>
/// The theme's font dictionaries; no font files ship with the views, so it merges no dictionary
/// and the views use the system font.
/// </summary>
internal sealed class FontsThemeResource : PresentationModuleResource
{
}
