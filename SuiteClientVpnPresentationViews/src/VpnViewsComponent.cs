/*
 * Registers the VPN views module, tagged as extension "Vpn". It adds its public and brand theme
 * resource sets to the IModuleResource singleton collection before the base component registers
 * the rest.
 */
using Suite.Client.Vpn.Presentation.Views.Resources;
using Suite.Client.Vpn.Presentation.Views.Themes.Brand;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Vpn.Presentation.Views {
	
	[ExtensionModule("Vpn")]
	public sealed class VpnViewsComponent : ViewsComponent {
		protected override void OnRegister(ICompositionRegistrar registrar) {
			registrar.AppendToSingletonCollection<IModuleResource, VpnPublicResource>();
			registrar.AppendToSingletonCollection<IModuleResource, BrandThemeResource>();
			base.OnRegister(registrar);
		}
	}
}
