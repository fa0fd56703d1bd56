/*
 * Theme resource module built from the two XAML dictionaries under Themes/Theme/Brand/Aura, colors
 * then images, passed to the base constructor in that order.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Installer.Bootstrapper.Themes.Theme.Brand
{
    /// <summary>
    /// This type identifies the application's root resources.
    /// </summary>
    internal sealed class BrandThemeResource : PresentationModuleResource
    {
        public BrandThemeResource()
            : base(GetSources())
        {
        }

        #region Private members

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists.
        /// </summary>
        private static Uri[] GetSources()
        {
            return new []
            {
                BuildUri("Themes/Theme/Brand/Aura/Colors.xaml"),
                BuildUri("Themes/Theme/Brand/Aura/Images.xaml"),                
            };
        }

        #endregion
    }
}
