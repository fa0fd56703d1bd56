using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Views {

	/// <summary>
	/// The VPN page: the connection switch, its status and the chosen location.
	/// </summary>
	[DataTemplate(typeof(IVpnDetailsViewModel))]
	public partial class VpnDetailsView {
		public VpnDetailsView() {
			InitializeComponent();
		}
	}
}
