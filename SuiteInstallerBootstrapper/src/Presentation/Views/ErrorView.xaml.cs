/*
 * Code-behind that the DataTemplate attribute maps to the error view model; it only loads its
 * XAML.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IErrorViewModel))]
public partial class ErrorView
{
	public ErrorView() => InitializeComponent();
}
