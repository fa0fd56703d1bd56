/*
 * Code-behind for the WPF control tied by the DataTemplate attribute to
 * IInstallationFinishedViewModel. Its constructor loads the XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IInstallationFinishedViewModel))]
public partial class InstallationFinishedView : UserControl
{
    public InstallationFinishedView() => InitializeComponent();
}
