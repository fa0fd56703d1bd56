using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Views {

	/// <summary>
	/// The list of VPN locations; choosing one connects to it.
	/// </summary>
	[DataTemplate(typeof(IVpnLocationsViewModel))]
	public partial class VpnLocationsView {
		public VpnLocationsView() {
			InitializeComponent();
		}
	}
}
