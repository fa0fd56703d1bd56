/*
 * Code-behind shown for the configure view model through the DataTemplate attribute; it only loads
 * its XAML.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IConfigureViewModel))]
public partial class ConfigureView
{
	public ConfigureView() => InitializeComponent();
}
