/*
 * Code-behind for the WPF control that the DataTemplate attribute ties to
 * ITornetorInstallationViewModel; its constructor loads the XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(ITornetorInstallationViewModel))]
public partial class TornetorInstallationView : UserControl
{
    public TornetorInstallationView() => InitializeComponent();
}
