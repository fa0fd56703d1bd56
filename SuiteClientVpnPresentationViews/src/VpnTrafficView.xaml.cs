/*
 * Code-behind for the view that serves as the data template for IVpnTrafficViewModel. Once it has
 * loaded, it makes the chart's background transparent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Suite.Client.Vpn.Presentation.ViewModels;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.Views.Themes;

namespace Suite.Client.Vpn.Presentation.Views {
	
	[DataTemplate(typeof(IVpnTrafficViewModel))]
	public partial class VpnTrafficView {
		public VpnTrafficView() {
			InitializeComponent();
			Loaded += OnViewLoaded;
		}

		[SuppressMessage("Minor Code Smell", "S3168:\"async\" methods should not return \"void\"", Justification = "<Pending>")]
		private async void OnViewLoaded(object _, RoutedEventArgs __) {
			// ConfigureAwait(true) resumes on the UI thread, which the Chart property set below
			// needs. The background changes half a second after Loaded fires.
			await Task.Delay(500).ConfigureAwait(true); // Fix for Chart Background
			Chart.Background = Brushes.Transparent;
		}
	}
}
