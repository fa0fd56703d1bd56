/*
 * Code-behind for the view that the DataTemplate attribute pairs with the other-antivirus warning
 * view model; it only loads its XAML.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IAnotherAntivirusWarningViewModel))]
public partial class AnotherAntivirusWarningView
{
	public AnotherAntivirusWarningView() => InitializeComponent();
}
