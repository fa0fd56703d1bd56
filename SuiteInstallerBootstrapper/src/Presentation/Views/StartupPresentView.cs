/*
 * Code-behind for the WPF control that the DataTemplate attribute pairs with
 * IStartupPresentViewModel; its constructor loads the XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IStartupPresentViewModel))]
public partial class StartupPresentView : UserControl
{
    public StartupPresentView() => InitializeComponent();
}
