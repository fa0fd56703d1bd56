using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Views {

	[DataTemplate(typeof(IVpnOnboarding1ItemViewModel))]
	public partial class VpnOnboarding1ItemView {
		public VpnOnboarding1ItemView() {
			// Builds the elements declared in the XAML; without it the item stays empty.
			InitializeComponent();
		}
	}
}
