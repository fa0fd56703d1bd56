using Foundation.Sdk.Presentation.Resources;

namespace Suite.Installer.Bootstrapper.Themes.Theme.Fonts
{
    /// <summary>
    /// This type identifies the application's root resources.
    /// </summary>
    internal sealed class FontsThemeResource : PresentationModuleResource
    {
        /// <summary>
        /// Single dictionary; this path must follow Fonts.xaml if the file moves.
        /// </summary>
        public FontsThemeResource()
            : base(BuildUri("Themes/Theme/Fonts/Fonts.xaml"))
        {
        }
    }
}
