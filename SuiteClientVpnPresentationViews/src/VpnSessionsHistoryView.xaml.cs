using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Views {

	[DataTemplate(typeof(IVpnSessionsHistoryViewModel))]
	public partial class VpnSessionsHistoryView {
		public VpnSessionsHistoryView() {
			// Builds the elements declared in the XAML; without it the history stays empty.
			InitializeComponent();
		}
	}
}
