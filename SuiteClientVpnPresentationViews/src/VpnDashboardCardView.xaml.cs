using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Views {

	[DataTemplate(typeof(IVpnDashboardCardViewModel))]
	public partial class VpnDashboardCardView {
		public VpnDashboardCardView() {
			// Builds the elements declared in the XAML; without it the card stays empty.
			InitializeComponent();
		}
	}
}
