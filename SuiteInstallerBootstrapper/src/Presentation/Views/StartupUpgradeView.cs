/*
 * Code-behind for the WPF control that the DataTemplate attribute links to
 * IStartupUpgradeViewModel; the constructor loads its XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IStartupUpgradeViewModel))]
public partial class StartupUpgradeView : UserControl
{
    public StartupUpgradeView() => InitializeComponent();
}
