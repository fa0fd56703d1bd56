/*
 * Lists the brand theme's presentation and traffic resource dictionaries as URIs built by
 * BuildUri.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Client.Vpn.Presentation.Views.Themes.Brand {
	
	sealed class BrandThemeResource : PresentationModuleResource {
		static Uri[] GetUris() {
			return new[] {
				BuildUri(@"Brand/Presentation.xaml"),
				BuildUri(@"Brand/Traffic.xaml"),
			};
		}
	}
}
