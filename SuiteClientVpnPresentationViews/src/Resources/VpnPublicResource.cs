/*
 * Lists the VPN module's public resource dictionaries, namely its base resources, theme and
 * dark-theme resources, as URIs built by BuildUri.
 */
using System;
using Foundation.Sdk.Presentation.Resources;

namespace Suite.Client.Vpn.Presentation.Views.Resources {
	
	sealed class VpnPublicResource : PresentationModuleResource {
		static Uri[] GetUris() {
			return new[] {
				BuildUri(@"Public/Resources.xaml"),
				BuildUri(@"Public/Theme.xaml"),
				BuildUri(@"Public/Themes/Dark/Resources.xaml"),
			};
		}
	}
}
