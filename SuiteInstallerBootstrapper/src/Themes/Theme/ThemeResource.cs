/*
 * Theme resource module made of four XAML dictionaries under Themes/Theme: colors, constants,
 * converters and images, in that order.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Installer.Bootstrapper.Themes.Theme
{
    /// <summary>
    /// This type identifies the application's root resources.
    /// </summary>
    internal sealed class ThemeResource : PresentationModuleResource
    {
        public ThemeResource()
            : base(GetSources())
        {
        }

        #region Private members

        /// <summary>
        /// Static because the array is built as the base constructor's argument, where instance
        /// members cannot be used.
        /// </summary>
        private static Uri[] GetSources()
        {
            return new[]
            {
                BuildUri("Themes/Theme/Colors.xaml"),
                BuildUri("Themes/Theme/Constants.xaml"),
                BuildUri("Themes/Theme/Converters.xaml"),
                BuildUri("Themes/Theme/Images.xaml")
            };
        }

        #endregion
    }
}
